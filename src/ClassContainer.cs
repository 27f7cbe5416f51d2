/*
 * SetListener makes each class button show the specification for the character and upgrade stored
 * at the same position in SaveData.CharacterIDs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassContainer : MonoBehaviour
{
    [Header("Class Buttons")]
    public List<Button> ClassButtons;

    [Header("")]
    public ShowSpecificationOfArmyMan specification;
    
    public void SetListener()
    {
        for (int i = 0; i < ClassButtons.Count; i++)
        {
            // The ids are copied inside the loop so each lambda captures its own pair. Every call
            // adds listeners again.
            int b = SaveData.Instance.CharacterIDs[i].CharacterID;
            int c = SaveData.Instance.CharacterIDs[i].UpgradeID;

            ClassButtons[i].onClick.AddListener(() => { specification.ShowSpecification(b , c); });
        }
    }
}
