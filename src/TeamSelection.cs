/*
 * Shows the team picker only until a team has been saved. Awake hides it once SaveData records a
 * selection. SetTeam stores USPolice or Mob, marks the choice as made, persists it and then hides
 * the picker.
 */
using UnityEngine;
using UnityEngine.UI;


public class TeamSelection : MonoBehaviour
{
    public TeamType TeamA;
    public TeamType TeamB;
    private void Awake()
    {
        if (SaveData.Instance.TeamSelected)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    public void SetTeam(bool USPolice)
    {
        if (USPolice)
        {
            SaveData.Instance.Type = TeamType.USPolice;
            SaveData.Instance.TeamSelected = true;
            GSF_SaveLoad.SaveProgress();
        }
        else
        {
            SaveData.Instance.Type = TeamType.Mob;
            SaveData.Instance.TeamSelected = true;
            GSF_SaveLoad.SaveProgress();
        }
        this.gameObject.SetActive(false);
    }
}
