/*
 * Drives a class picker: ShowClass hides every panel in armyClass and then shows the chosen one,
 * and SwitchHighlighted reparents the highlight image onto whichever UI object is currently
 * selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PathologicalGames;

public class ArmySelection : MonoBehaviour
{
    public GameObject[] armyClass;
    public GameObject HighlightedImage;

    Vector3 newPos;
    
    public void ShowClass(GameObject showingClass)
    {
        for (int i = 0; i < armyClass.Length; i++)
        {
            armyClass[i].SetActive(false);
        }
        showingClass.SetActive(true);
        
    }

    public void SwitchHighlighted()
    {
        HighlightedImage.transform.parent = EventSystem.current.currentSelectedGameObject.transform;
        // A zero local position centres the highlight on its new parent.
        HighlightedImage.GetComponent<RectTransform>().localPosition = Vector3.zero;
    }

  
}
