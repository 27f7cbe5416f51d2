/*
 * Runs one battle scene as a scene-wide singleton. Each NPC registers itself here into the team A
 * or team B list and is removed on death, and the list sizes drive the live counters, the
 * end-of-battle stats and the win or loss screens. Start builds the placement grids and loads the
 * level outside sandbox mode. StartBattle hands control from placement to combat. After that,
 * FixedUpdate steps every NPC's movement and FindNearestNPC picks targets from the opposing list.
 * EndBattle is meant to be called as units fall, and it only ends the battle once a team is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NPCManager : MonoBehaviour
{
    public static NPCManager Instance { get; private set; }

    /// <summary>
    /// When true, Start skips grid generation, the level load and resetting BattleStarted, and only
    /// the end-screen team names are set.
    /// </summary>
    public bool forMainMenu;
    public GameObject offsetPoint;

    public Transform PoolManager;
    public List<NPCs> TeamA_NPC;
    public List<NPCs> TeamB_NPC;
    public List<NPCStateManager> TeamA_NPCManager;
    public List<NPCStateManager> TeamB_NPCManager;
    public NPCMaterials[] TeamAMaterials;
    public NPCMaterials[] TeamBMaterials;
    /// <summary>
    /// Kept equal to TeamA_NPC.Count by AddToNPCList and RemoveFromNPCList, and FixedUpdate indexes
    /// TeamA_NPC up to this value. Editing the list elsewhere without updating this count would
    /// desynchronise them.
    /// </summary>
    public int TeamACount;
    public int TeamBCount;

    public ActiveDeactiveBattleStarted Reference;
    public GameObject GridA;
    public GameObject GridB;
    public GameObject BattleCompleted;
    public GameObject BattleLoose;
    public GameObject camm;
    public GameObject Pause;

    /// <summary>
    /// Snapshot of TeamACount taken in StartBattle. EndBattle subtracts the surviving count from it
    /// to get the dead and killed figures.
    /// </summary>
    public int TeamATotal;
    public int TeamBTotal;
    public Text CompleteGameTotalTeamA;
    public Text CompleteGameKilledTeamA;
    public Text CompleteGameDeadTeamA;

    public Text CompleteGameTotalTeamB;
    public Text CompleteGameKilledTeamB;
    public Text CompleteGameDeadTeamB;

    public Text FailGameTotalTeamA;
    public Text FailGameKilledTeamA;
    public Text FailGameDeadTeamA;
    public Text FailGameTotalTeamB;
    public Text FailGameKilledTeamB;
    public Text FailGameDeadTeamB;
    public Text TeamANameEnd;
    public Text TeamBNameEnd;
    public Text TeamANameEndFail;
    public Text TeamBNameEndFail;
    public Text SandBoxWinText;

    public GameObject Play;
    public AudioSource Source;
    public AudioSource NormalGameplay;
    public AudioSource FightGameplay;
    public Text CurrentTeamA;
    public Text CurrentTeamB;
    public PopUpInfo info;
    public PopUpInfo SpecificationInOut;
    public PopUpInfo Locked;
    public GameObject HudSystem;
    public AudioClip[] MeleeClips;
    public PlacementCamera Cam;
    public CameraMovement CamMove;
    public Transform Center;

    [System.Serializable]
    public class NPCMaterials
    {
        public NPCTypes Type;
        public Material NPCMaterial;
    }

    [Header("Dead")]
    public GameObject Qabar;
    public GameObject[] BloodSplat;
    public bool debug;

    [Space(5)]
    [Header("Grid Cell Info")]
    public float Rows;
    public float Columns;
    public float CellOffset;
    public float CellOffsetZ;
    public GameObject Cell;
    public Material TeamAM1;
    public Material TeamAM2;
    public GameObject ParentA;
    public GameObject ParentB;
   
    private void Awake()
    {
        // Vertical sync is turned off on the next line because Unity ignores targetFrameRate while
        // vSyncCount is non-zero.
        Application.targetFrameRate = 300;
        QualitySettings.vSyncCount = 0;
        // The first instance to wake keeps the slot. A later instance neither replaces it nor
        // destroys itself.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The grids are filled from ParentA and ParentB, not from GridA and GridB. Both get the
        // same two materials, and the GridA/GridB null check only gates the build.
        if (!forMainMenu)
        {
            GameManager.Instance.BattleStarted = false;
            if (GridA != null && GridB != null)
            {
                GenerateGrid(ParentA.transform, true, TeamAM1, TeamAM2);
                GenerateGrid(ParentB.transform, true, TeamAM1, TeamAM2);
            }

            if (!GameManager.Instance.Sandbox && GridB != null)
            {
                GridB.SetActive(false);
            }

            // Outside sandbox mode the opposing side is supplied by the level, so GridB is hidden
            // and team B's grid is not used for placement.
            if (!GameManager.Instance.Sandbox)
            {
                LevelManager.Instance.InstantiateLevel();
            }
        }

        // Picks which of the two fixed labels names team A on the end screens from the saved team
        // type. The other label goes to team B, on both the win and fail panels.
        if (SaveData.Instance.Type == TeamType.Warrior)
        {
            TeamANameEnd.text = "战士";
            TeamBNameEnd.text = "暴徒";
            TeamANameEndFail.text = "战士";
            TeamBNameEndFail.text = "暴徒";
        }
        if (SaveData.Instance.Type == TeamType.Mob)
        {
            TeamANameEnd.text = "暴徒";
            TeamBNameEnd.text = "战士";
            TeamANameEndFail.text = "暴徒";
            TeamBNameEndFail.text = "战士";
        }
    }

    private void FixedUpdate()
    {
        // Movement is stepped centrally here rather than in each NPC's own FixedUpdate. It runs
        // only while BattleStarted is set, so nothing moves during placement.
        if (GameManager.Instance.BattleStarted)
        {
            for (int i = 0; i < TeamACount; i++)
            {
                TeamA_NPC[i].AI.GetNPCMovement().FixedUpdateMe();
            }
            for (int j = 0; j < TeamBCount; j++)
            {
                TeamB_NPC[j].AI.GetNPCMovement().FixedUpdateMe();
            }
        }
    }

    /// <summary>
    /// The team decides which pair of lists and which counter receive the NPC. Its NPCStateManager
    /// and NPCs entry are appended in step, so index i refers to the same unit in both lists.
    /// </summary>
    public void AddToNPCList(NPCTeams Team, NPCBehaviour AI, Transform Self)
    {
        if (IsPlayerNPC(Team))
        {
            TeamA_NPCManager.Add(Self.GetComponent<NPCStateManager>());
            TeamA_NPC.Add(new NPCs(AI, Self));
            TeamACount++;
        }
        else
        {
            TeamB_NPCManager.Add(Self.GetComponent<NPCStateManager>());
            TeamB_NPC.Add(new NPCs(AI, Self));
            TeamBCount++;
        }
    }

    /// <summary>
    /// Entries are matched by AI.ID, and the same index is removed from both parallel lists so they
    /// stay aligned.
    /// </summary>
    public void RemoveFromNPCList(NPCTeams Team, NPCBehaviour AI, Transform Self)
    {
        if (IsPlayerNPC(Team))
        {
            for (int i = 0; i < TeamA_NPC.Count; i++)
            {
                if (TeamA_NPC[i].AI.ID.Equals(AI.ID))
                {

                    TeamA_NPCManager.Remove(TeamA_NPCManager[i]);
                    TeamA_NPC.Remove(TeamA_NPC[i]);
                    TeamACount--;
                }
            }
        }
        else
        {
            for (int i = 0; i < TeamB_NPC.Count; i++)
            {
                if (TeamB_NPC[i].AI.ID.Equals(AI.ID))
                {
                    TeamB_NPCManager.Remove(TeamB_NPCManager[i]);
                    TeamB_NPC.Remove(TeamB_NPC[i]);
                    TeamBCount--;
                }
            }
        }
    }

    /// <summary>
    /// Team names the attacker's own side. Team A searches the team B list and team B searches the
    /// team A list. The result is null if no opponent has a live transform.
    /// </summary>
    public Transform FindNearestNPC(NPCTeams Team, Transform Attacker_T, NPCBehaviour Attacker_NPC, bool GetFromCurrentAttackers)
    {
        Vector3 Attacker_Pos = Attacker_T.position;

        Transform Target = null;

        if (IsPlayerNPC(Team))
        {
            Target = SearchForTargetNPC(TeamA_NPC, TeamB_NPC, Attacker_Pos, Attacker_NPC);
            


        }
        else
        {

            
            Target = SearchForTargetNPC(TeamB_NPC, TeamA_NPC, Attacker_Pos, Attacker_NPC);
           


        }

        return Target;
    }

    /// <summary>
    /// Finds the opponent with the smallest squared distance to CurrentPos, which avoids a square
    /// root. Each time a strictly closer one is found, the attacker's TargetAI_B and TargetAI_T are
    /// overwritten and AssignAttacker is called. During one scan the attacker can therefore be
    /// assigned several progressively closer targets, ending on the nearest.
    /// </summary>
    Transform SearchForTargetNPC(List<NPCs> Attackers, List<NPCs> Targets_POI, Vector3 CurrentPos, NPCBehaviour Attacker_NPC)
    {
        Transform _target = null;
        float Dsqr = Mathf.Infinity;

        
            for (int i = 0; i < Attackers.Count + 1; i++)
            {
                for (int j = 0; j < Targets_POI.Count; j++)
                {
                    // Entries whose transform has been destroyed are skipped rather than
                    // dereferenced.
                    if (Targets_POI[j].AITransform != null)
                    {
                        float Distance = (Targets_POI[j].AITransform.position - CurrentPos).sqrMagnitude;
                        NPCBehaviour TargetAI = Targets_POI[j].AI;

                    if(debug)
                        print(TargetAI != null ? "True " + Distance + " Dsqr " + Dsqr + " Closet distance " + GetAttackersCount(TargetAI) + " Attacker count " + i + " cycle " + Attacker_NPC.GetInstanceID() : "False");


                        // The comparison is strict, so on equal distances the earlier entry in the
                        // list keeps the target.
                        if (Distance < Dsqr)
                        {
                            Dsqr = Distance;
                        if (debug)
                            print("Assigning Target " + Attacker_NPC.GetInstanceID());
                            _target = Targets_POI[j].AITransform;
                            
                            Attacker_NPC.TargetAI_B = TargetAI;
                            Attacker_NPC.TargetAI_T = Targets_POI[j].AITransform;

                        Attacker_NPC.AssignAttacker(_target, TargetAI);
                        }
                    }
                }
            }
       

        return _target;
    }

    int GetAttackersCount(NPCBehaviour TargetAI)
    {
        return TargetAI.CurrentAttackers;
    }

    public bool IsPlayerNPC(NPCTeams Team)
    {
        // Team A is the player's side. Any other team value is treated as the opponent.
        return Team.Equals(NPCTeams.TeamA);
    }

    public AudioClip GetRandomClip()
    {
        // The integer overload of Random.Range excludes its maximum, so the index falls in
        // 0..Length-1. MeleeClips must hold at least one clip.
        int RandomIndex = Random.Range(0, MeleeClips.Length);
        return MeleeClips[RandomIndex];
    }

    public void StartBattle()
    {
        // Both teams need at least one unit. Otherwise the battle does not start and the info
        // popup is scaled up instead.
        if (TeamA_NPCManager.Count != 0 && TeamB_NPCManager.Count != 0)
        {
            CurrentTeamA.text = TeamACount.ToString();
            CurrentTeamB.text = TeamBCount.ToString();

            

            for (int i = 0; i < TeamA_NPCManager.Count; i++)
            {
                TeamA_NPCManager[i].StartBattle();
            }
            for (int j = 0; j < TeamB_NPCManager.Count; j++)
            {
                TeamB_NPCManager[j].StartBattle();
            }
            // Setting this flag is what lets FixedUpdate start driving NPC movement.
            GameManager.Instance.BattleStarted = true;
            NormalGameplay.Stop();
            FightGameplay.Play();

            GridA.SetActive(false);
            if(GridB != null)
                GridB.SetActive(false);
            Pause.SetActive(true);
            Reference.HideBattlePanel(true);
            // Hands control from the placement camera to the free camera. It also hides the
            // placement canvas group and makes it non-interactive and non-blocking.
            Cam.enabled = false;
            CamMove.enabled = true;
            Cam.Group.alpha = 0;
            Cam.Group.interactable = false;
            Cam.Group.blocksRaycasts = false;

            // Unit counts are frozen here. EndBattle's statistics are measured against these
            // totals, so units added after this point would skew them.
            TeamATotal = TeamACount;
            TeamBTotal = TeamBCount;

            GameManager.Instance.isPlacing = false;
            HudSystem.SetActive(false);

            GameManager.Instance.MetaOfPlayer = null;

        }
        else
        {
            info.ScaleUp(2);
        }
    }

    public void MoveOut()
    {
        info.MoveOut();
        
    }

    public void MoveIn()
    {
        info.MoveIn();
    }
    public void SpecificationMoveOut()
    {
        SpecificationInOut.MoveOut();
    }

    public void SpecificationMoveIn()
    {
        SpecificationInOut.MoveIn();
    }

    public void StartBattleForMainMenu()
    {
        // Used in the menu scene: it wakes every registered NPC but skips the validity check,
        // music, camera and UI changes, and the BattleStarted flag.
        for (int i = 0; i < TeamA_NPCManager.Count; i++)
        {
            TeamA_NPCManager[i].StartBattle();
        }
        for (int j = 0; j < TeamB_NPCManager.Count; j++)
        {
            TeamB_NPCManager[j].StartBattle();
        }
    }

    public void EndBattle(NPCBehaviour trans)
    {
        // The live counters refresh on every call, even when neither team is empty yet.
        CurrentTeamA.text = TeamACount.ToString();
        CurrentTeamB.text = TeamBCount.ToString();
        if (GameManager.Instance.Sandbox)
        {
            // Sandbox mode always counts as completed, never as lost. It awards 10 gems and
            // follows the unit passed in with the action camera.
            if (TeamACount == 0 || TeamBCount == 0)
            {

                GameManager.Instance.Prefab_to_Instantiate = null;
                SaveData.Instance.Gems += 10;
                GameManager.Instance.TaskComplete();

                ActivateActionCam(trans.transform);

                StartCoroutine(FadeActive(BattleCompleted,1));

                CompleteGameTotalTeamA.text = TeamATotal.ToString();
                // Each side's kills are the other side's losses. For example, with totals A 10 and
                // B 8 and survivors A 4 and B 0, team A shows 8 killed and 6 dead and team B shows
                // 6 killed and 8 dead.
                CompleteGameKilledTeamA.text = (TeamBTotal - TeamBCount).ToString();
                CompleteGameDeadTeamA.text = (TeamATotal - TeamACount).ToString();

                CompleteGameTotalTeamB.text = TeamBTotal.ToString();
                CompleteGameKilledTeamB.text = (TeamATotal - TeamACount).ToString();
                CompleteGameDeadTeamB.text = (TeamBTotal - TeamBCount).ToString();

                // This branch is only reached when one count is zero, so equal counts mean both
                // teams are empty.
                if (TeamACount == TeamBCount)
                {
                    print("DRAW");
                    SandBoxWinText.text = "DRAW";
                }
                else if (TeamACount == 0)
                {
                    print("TeamBWin");
                    SandBoxWinText.text = "German Wins";
                }
                else if (TeamBCount == 0)
                {
                    print("TEAmAwin");
                    SandBoxWinText.text = "Soviet Wins";
                }
            }
        }
        else
        {
            // Team B being empty is checked first, so if both teams hit zero together the player
            // wins.
            if (TeamBCount == 0)
            {
                GameManager.Instance.Prefab_to_Instantiate = null;
                GameManager.Instance.TaskComplete();

                // The action camera follows the unit only when it belongs to the team that was
                // just wiped out.
                if (trans.Team.Equals(NPCTeams.TeamB))
                {
                    ActivateActionCam(trans.transform);
                }

                StartCoroutine(FadeActive(BattleCompleted, 1));

                CompleteGameTotalTeamA.text = TeamATotal.ToString();
                CompleteGameKilledTeamA.text = (TeamBTotal - TeamBCount).ToString();
                CompleteGameDeadTeamA.text = (TeamATotal - TeamACount).ToString();

                CompleteGameTotalTeamB.text = TeamBTotal.ToString();
                CompleteGameKilledTeamB.text = (TeamATotal - TeamACount).ToString();
                CompleteGameDeadTeamB.text = (TeamBTotal - TeamBCount).ToString();

            }
            else if (TeamACount == 0)
            {
                GameManager.Instance.Prefab_to_Instantiate = null;
                GameManager.Instance.GameLoose(1);
                if (trans.Team.Equals(NPCTeams.TeamA))
                {
                    ActivateActionCam(trans.transform);
                }

                StartCoroutine(FadeActive(BattleLoose, 1));

                FailGameTotalTeamA.text = TeamATotal.ToString();
                FailGameKilledTeamA.text = (TeamBTotal - TeamBCount).ToString();
                FailGameDeadTeamA.text = (TeamATotal - TeamACount).ToString();

                FailGameTotalTeamB.text = TeamBTotal.ToString();
                FailGameKilledTeamB.text = (TeamATotal - TeamACount).ToString();
                FailGameDeadTeamB.text = (TeamBTotal - TeamBCount).ToString();
            }
        }
    }

    /// <summary>
    /// Activates the panel after the delay. WaitForSeconds uses scaled time, so with Time.timeScale
    /// at 0 the panel would not appear.
    /// </summary>
    IEnumerator FadeActive(GameObject obj,  float time)
    {
        yield return new WaitForSeconds(time);
        obj.SetActive(true);
    }

    /// <summary>
    /// Places the action camera rig on the target and passes the target to the ActionCamera in its
    /// children.
    /// </summary>
    public void ActivateActionCam(Transform Target)
    {
        camm.SetActive(true);
        camm.transform.position = Target.position;
        camm.GetComponentInChildren<ActionCamera>().SetTarget(Target);
    }

    /// <summary>
    /// Builds a checkerboard of Cell copies under ParentObj. Rows are spaced CellOffset apart on
    /// local x and columns CellOffsetZ apart on local z. For example, Rows 3 with CellOffset 2
    /// gives row positions 0, 2 and 4, which is three rows.
    /// </summary>
    void GenerateGrid(Transform  ParentObj, bool isPlayer, Material M1, Material M2)
    {
        float rowoffset = 0;
        float countrow = 0;

        while (rowoffset < (Rows * CellOffset))
        {
            float coloffset = 0;
            float countcol = 0;

            // Columns step by CellOffsetZ until Columns * CellOffsetZ. With Columns 4 and
            // CellOffsetZ 1, that gives 4 columns at z 0 to 3.
            while (coloffset < Columns * CellOffsetZ)
            {
                GameObject obj = Instantiate(Cell, Vector3.zero, ParentObj.rotation);
                obj.tag = ParentObj.tag;
                
                // The parity of row plus column alternates the two materials. Cell (0,0) gets M2
                // and cell (0,1) gets M1.
                if((countrow + countcol) % 2 == 1)
                {
                    obj.GetComponent<MeshRenderer>().material = M1;
                }
                else
                {
                    obj.GetComponent<MeshRenderer>().material = M2;
                }


                // Local position is set after parenting, so cells sit relative to ParentObj. They
                // also take its layer and tag.
                obj.transform.SetParent(ParentObj);
                obj.transform.localPosition = new Vector3(rowoffset, 0, coloffset); 
                obj.layer = ParentObj.gameObject.layer;
                obj.tag = ParentObj.gameObject.tag;
                // Cells stay hidden when the spawner's Placing value is 0.
                if (NPCSpawner.Instance.Placing == 0)
                {
                    obj.SetActive(false);
                }
                coloffset += CellOffsetZ;
                countcol++;
            }
            rowoffset += CellOffset;
            countrow++;
        }
    }

}
