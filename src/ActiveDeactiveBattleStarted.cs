using UnityEngine;

/// <summary>
/// Holds the placing UI, hidden when a battle starts.
/// </summary>
public class ActiveDeactiveBattleStarted : MonoBehaviour
{
    public GameObject[] BattlePanel;

    public void HideBattlePanel(bool hide)
    {
        for (int i = 0; i < BattlePanel.Length; i++)
        {
            BattlePanel[i].SetActive(!hide);
        }
    }
}
