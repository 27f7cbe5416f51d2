using UnityEngine;

/// <summary>
/// The battle scene's singleton: the battle's state, the unit picked in the shop, and the end of a
/// battle. Sandbox and CurrentLevel are set by the scene.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public bool BattleStarted;
    public bool Sandbox;
    /// <summary>
    /// 1-based.
    /// </summary>
    public int CurrentLevel = 1;

    [Header("Unit To Place")]
    public GameObject Prefab_to_Instantiate;
    public CharacterMeta MetaOfPlayer;
    public int characterId;
    public int UpgradeId;
    public int PriceOfObjectToInstantiate;
    public bool isPlacing;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// A battle won, or a sandbox battle over.
    /// </summary>
    public void TaskComplete()
    {
        BattleStarted = false;
        GSF_SaveLoad.SaveProgress();
    }

    public void GameLoose(int level)
    {
        BattleStarted = false;
        GSF_SaveLoad.SaveProgress();
    }
}
