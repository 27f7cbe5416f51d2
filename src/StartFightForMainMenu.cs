using UnityEngine;

public class StartFightForMainMenu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Begins the demo battle behind the main menu as soon as the scene starts.
        NPCManager.Instance.StartBattleForMainMenu();
    }
}
