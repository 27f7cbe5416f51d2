/*
 * Writes fixed team labels into the two Text fields each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsTeamNameUpdate : MonoBehaviour
{
    public Text TeamA;
    public Text TeamB;
    private void OnEnable()
    {
        TeamA.text = "暴徒";
        TeamB.text = "战士";
    }

}
