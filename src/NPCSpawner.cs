/*
 * Places and removes units for two teams before a battle starts, driven by mouse clicks raycast
 * into the scene, and keeps the cash and member-count labels in step. Update picks the path by
 * Placing: on one plane a click runs OnPlaneRemoval and then OnPlanePlacing at the hit point,
 * while on a grid a press starts a drag that either fills free cells through OnCellPlacing or
 * clears occupied ones through OnCellRemoval. Placement reads the selected prefab, price and meta
 * from GameManager, counts units in countA and countB, and copies stats onto each new unit in
 * AssignCharacterProperties. The labels themselves hold the running totals, and every UpdateGUI
 * parses them back, so they must always read as a number and an "n/m" count. In sandbox mode both
 * teams can be edited and the price label sums what was spent; in level mode only Team A is edited
 * and the price label shows the cash left.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class NPCSpawner : MonoBehaviour
{
	/// <summary>
	/// OnePlane places a unit at the exact hit point on a team surface; PerCell snaps each unit to
	/// a grid cell that records its occupant.
	/// </summary>
	public enum PlacingType {
        OnePlane,
        PerCell
    }
    #region References
    public PlacingType Placing;
    
    /// <summary>
    /// Set by the first spawner to run Awake; a later spawner leaves it unchanged.
    /// </summary>
    public static NPCSpawner Instance { get; private set; }

    #region TeamA
    public int MeleePlacedA = 0;
    public int MeleePlacedB = 0;
    public int MeleeCapAmount = 5;

    [Header("Team A Attributes")]
    public Transform TeamAObjects;

    public int sandboxNumberTeamA;

    /// <summary>
    /// Number of Team A units placed through this spawner, checked against sandboxNumberTeamA or
    /// the level's spawn number before each placement and lowered on each removal.
    /// </summary>
    int countA = 0;
    public Text TeamA_Price;
    public Text TeamA_Members;
    public GameObject FullPanel;
    /// <summary>
    /// Added to a cell's position when a unit is placed in PerCell mode.
    /// </summary>
    public Vector3 offset;
    #endregion

    #region TeamB
    [Header("Team B Attributes")]
    public Transform TeamBObjects;

    public int sandboxNumberTeamB;

    /// <summary>
    /// Number of Team B units placed, checked against sandboxNumberTeamB; only sandbox mode changes
    /// it.
    /// </summary>
    int countB = 0;
    public Text TeamB_Price;
    public Text TeamB_Members;

    #endregion

    [Header("Ignore Layer")]
    public LayerMask Mask;

    [Header("Levels Attributes")]
    public int[] LevelSpawnNumber;
    public int[] LevelCash;

    public GameObject SandboxModeTeamA;
    public GameObject SandboxModeTeamsTrack;

    public Text InstructionForSandBox;
    public Image AddRemoveButton;
    public Sprite Place;
    public Sprite Remove;

    /// <summary>
    /// Inverted by ToggleAdd together with the button sprite, and cleared by CheckCount once a
    /// sandbox team is full.
    /// </summary>
    bool CanAdd = true;
    /// <summary>
    /// While false, Update does no raycasting, so clicks neither place nor remove units.
    /// </summary>
    bool UsingUI = true;

    [Header("Attributes To Clear Screen While Placing")]
    public GameObject Specification;
    public GameObject InButton;
    public GameObject OutButton;
    public PopUpInfo Info;
    #endregion
    private enum Team{
        TeamA,
        TeamB
    };

	void Awake(){
		//if there is no instance of this script in the scene
		if(Instance == null)
			Instance = this;
	}

    /// <summary>
    /// Each call inverts CanAdd; the button shows Place when CanAdd turns false and Remove when it
    /// turns true.
    /// </summary>
    public void ToggleAdd()
    {
        if (CanAdd)
        {
            AddRemoveButton.sprite = Place;
            CanAdd = false;
        }
        else
        {
            AddRemoveButton.sprite = Remove;
            CanAdd = true;
        }
    }

    public void ToggleUI()
    {
        if (UsingUI)
        {
            UsingUI = false;
            return;
        }

        UsingUI = true;
    }

    void Start()
    {
        if (GameManager.Instance.Sandbox)
        {
            SandboxModeTeamsTrack.SetActive(true);

            // The panel is moved under SandboxModeTeamA before the label search below, so in
            // sandbox that search covers everything under SandboxModeTeamA's parent.
            FullPanel.transform.SetParent(SandboxModeTeamA.transform);
            FullPanel.transform.localPosition = Vector3.zero;
            InstructionForSandBox.text = "沙盒模式";

            // Resets both teams to a price of 0 and a count of 0 over their sandbox caps.
            UpdateGUI(TeamA_Price, TeamA_Members, Team.TeamA);
            UpdateGUI(TeamB_Price, TeamB_Members, Team.TeamB);
        }
        else
        {
            // Outside sandbox only Team A labels are shown; they start at the level's cash and 0
            // over its spawn number, e.g. "300" and "0/6".
            TeamB_Price.gameObject.SetActive(false);
            TeamB_Members.gameObject.SetActive(false);
            UpdateGUI(TeamA_Price, TeamA_Members, LevelCash[GameManager.Instance.CurrentLevel - 1], LevelSpawnNumber[GameManager.Instance.CurrentLevel - 1]);
            InstructionForSandBox.text = InstructionForSandBox.text.Replace("LEVEL", "关卡");
        }
        // Goes two levels up from FullPanel and replaces each Text whose content exactly matches
        // one of the English category names with its Chinese label.
        Text[] texts = FullPanel.transform.parent.parent.GetComponentsInChildren<Text>();
        if (texts.Length > 0)
        {
            foreach (var item in texts)
            {
                if (item.text.Equals("Squad"))
                {
                    item.text = "小队";
                }
                if (item.text.Equals("Special"))
                {
                    item.text = "特别";
                }
                if (item.text.Equals("Air"))
                {
                    item.text = "空中";
                }
                if (item.text.Equals("Vehicle"))
                {
                    item.text = "车辆";
                }
                if (item.text.Equals("Epic"))
                {
                    item.text = "史诗";
                }
            }
        }

    }

    UpdateGUIType UpdateType;
    /// <summary>
    /// Drag state for PerCell mode: one of these is set by a press over a free or an occupied cell,
    /// and both are cleared on release.
    /// </summary>
    bool placing = false;
    bool removal = false;
    float tmptime = 0;

    GameObject Character;
    /// <summary>
    /// Each frame before the battle, casts a ray from the mouse and turns button presses, holds and
    /// releases into placing or removing units, as long as UsingUI is on.
    /// </summary>
    void Update()
    {
        RaycastHit hit;
        if (!GameManager.Instance.BattleStarted && UsingUI)
        {

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, Mask))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // On one plane a press removes the unit it lands on, or places one on a free
                    // spot of the team's plane.
                    if (Placing == PlacingType.OnePlane)
                    {
                        OnPlaneRemoval(hit);
                        OnPlanePlacing(hit);
                    }
                    else if (hit.collider.gameObject.GetComponent<CellInfo>())
                    {
                        // The press decides the mode for the whole drag: starting on a free cell
                        // paints units, starting on an occupied one erases them.
                        if (!hit.collider.gameObject.GetComponent<CellInfo>().GetBoolOccupied())
                        {
                            print("Placeing  " + placing.ToString());
                            print("Removal   " + removal.ToString());
                            placing = true;
                            print("Placeing1  " + placing.ToString());
                        }
                        else
                        {
                            removal = true;
                        }

                    }
                }
                if (Input.GetMouseButtonUp(0))
                {
                    placing = false;
                    removal = false;
                }

                // Runs every frame the button is held, so dragging across cells acts on each one
                // the ray passes; OnCellPlacing skips occupied cells and OnCellRemoval skips empty
                // ones.
                if (placing)
                {
                    OnCellPlacing(hit);
                }

                if (removal)
                {
                    OnCellRemoval(hit);
                }
            }
            // A release over nothing the raycast hits ends either mode as well.
            else if (Input.GetMouseButtonUp(0))
            {
                placing = false;
                removal = false;
            }
        }
    }

    /// <summary>
    /// Fills the hit cell with a new unit for the team whose tag the cell carries, after the cap
    /// and cash checks pass, then marks the cell occupied and updates that team's labels.
    /// </summary>
    void OnCellPlacing(RaycastHit hit)
    {
        // A Team A cell that is on neither layer 10 nor layer 5 and has no occupant yet.
        if (hit.collider.CompareTag("TeamA") && hit.collider.gameObject.layer != 10 && hit.collider.gameObject.layer != 5 && !hit.collider.gameObject.GetComponent<CellInfo>().GetBoolOccupied())
        {
            if (GameManager.Instance.Prefab_to_Instantiate != null)
            {
                // Runs before the cap check, so a refused placement still closes the info panels.
                ClearScreen();

                // Sandbox only checks the unit cap; level mode also refuses when the cash label
                // reads 0 or less or is below the selected price, e.g. 20 cash against a price of
                // 25 returns here.
                if (GameManager.Instance.Sandbox)
                {
                    if (countA >= sandboxNumberTeamA)
                    {
                        return;
                    }
                }
                else if (countA >= LevelSpawnNumber[GameManager.Instance.CurrentLevel - 1] || int.Parse(TeamA_Price.text.ToString()) <= 0 || int.Parse(TeamA_Price.text.ToString()) < (GameManager.Instance.PriceOfObjectToInstantiate))
                {
                    return;
                }
                GameManager.Instance.isPlacing = true;
                tmptime = 0;
                // Sandbox spawns the Team A prefab from the selected meta; level mode spawns the
                // prefab GameManager has chosen.
                if (GameManager.Instance.Sandbox)
                {
                    Character = Instantiate(GameManager.Instance.MetaOfPlayer.PrefabTeamA, hit.transform.position + offset, Quaternion.Euler(new Vector3(0, -180, 0)));
                }
                else
                {
                    Character = Instantiate(GameManager.Instance.Prefab_to_Instantiate, hit.transform.position + offset, Quaternion.Euler(new Vector3(0, -180, 0)));
                }
                Character.GetComponent<NPCBehaviour>().Team = NPCTeams.TeamA;

                // The cell records its occupant so OnCellRemoval can find and remove this unit
                // later.
                hit.collider.gameObject.GetComponent<CellInfo>().SetBoolOccupied(true);
                hit.collider.gameObject.GetComponent<CellInfo>().SetObjectOccupied(Character);
                Character.transform.SetParent(TeamAObjects);
                    // Air units are lifted 8 above the cell and have gravity turned off so they
                    // stay at that height.
                    if (Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithContinueFire || Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithStaticFire)
                    {
                        Character.transform.position = new Vector3(Character.transform.position.x, Character.transform.position.y + 8, Character.transform.position.z);
                        Character.GetComponent<Rigidbody>().useGravity = false;
                    }

                countA += 1;
                // Sandbox adds the price to the spent total, while level mode subtracts it from
                // the cash left; see UpdateGUI for how each type changes both labels.
                if (GameManager.Instance.Sandbox)
                {
                    UpdateGUI(TeamA_Price, TeamA_Members, GameManager.Instance.MetaOfPlayer, UpdateGUIType.Increment, GameManager.Instance.Sandbox);
                }
                else
                {
                    UpdateGUI(TeamA_Price, TeamA_Members, GameManager.Instance.MetaOfPlayer, UpdateGUIType.Decrement, GameManager.Instance.Sandbox);
                }

                AssignCharacterProperties(Character, NPCTeams.TeamA);

            }
        }
        else if (hit.collider.CompareTag("TeamB") && hit.collider.gameObject.layer != 11 && hit.collider.gameObject.layer != 5 && !hit.collider.gameObject.GetComponent<CellInfo>().GetBoolOccupied())
        {
            if (GameManager.Instance.Prefab_to_Instantiate != null)
            {
                // Team B cells are only filled in sandbox mode; otherwise this branch does
                // nothing.
                if (GameManager.Instance.Sandbox)
                {
                    ClearScreen();

                    if (countB >= sandboxNumberTeamB)
                    {
                        return;
                    }
                    GameManager.Instance.isPlacing = true;
                    tmptime = 0;

                    if (GameManager.Instance.Sandbox)
                    {
                        Character = Instantiate(GameManager.Instance.MetaOfPlayer.PrefabTeamB, hit.transform.position + offset, Quaternion.Euler(new Vector3(0, -180, 0)));
                    }
                    else
                    {
                        Character = Instantiate(GameManager.Instance.Prefab_to_Instantiate, hit.transform.position + offset, Quaternion.Euler(new Vector3(0, -180, 0)));
                    }
                    Character.GetComponent<NPCBehaviour>().Team = NPCTeams.TeamB;

                    hit.collider.gameObject.GetComponent<CellInfo>().SetBoolOccupied(true);
                    hit.collider.gameObject.GetComponent<CellInfo>().SetObjectOccupied(Character);
                    Character.transform.SetParent(TeamBObjects);
                        if (Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithContinueFire || Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithStaticFire)
                        {
                            Character.transform.position = new Vector3(Character.transform.position.x, Character.transform.position.y + 8, Character.transform.position.z);
                            Character.GetComponent<Rigidbody>().useGravity = false;
                        }


                    countB += 1;
                    UpdateGUI(TeamB_Price, TeamB_Members, GameManager.Instance.MetaOfPlayer, UpdateGUIType.Increment, GameManager.Instance.Sandbox);

                    AssignCharacterProperties(Character, NPCTeams.TeamB);
                }                
            }
        }
    }

    /// <summary>
    /// Clears the occupied cell under the ray, removes its unit and reverses that unit's effect on
    /// the labels; empty cells are left alone.
    /// </summary>
    void OnCellRemoval(RaycastHit hit)
    {        
        if (GameManager.Instance.Sandbox)
        {
            if (hit.collider.gameObject.tag == "TeamA")
            {
                var _temp = hit.collider.gameObject.GetComponent<CellInfo>();
                if(_temp.GetObjectOccupied() != null)
                {
                    countA -= 1;
                    var _char = _temp.GetObjectOccupied().GetComponent<NPCBehaviour>();
                    // The label change uses the removed unit's own meta, looked up by its ids,
                    // rather than the meta currently selected in GameManager.
                    var _meta = GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId);
                    UpdateGUI(TeamA_Price, TeamA_Members, _meta, UpdateGUIType.Decrement, GameManager.Instance.Sandbox);
                    // The labels are updated from the unit's meta before RemoveNPC is called, and
                    // the cell is marked free afterwards so it can be filled again.
                    _char.RemoveNPC();
                    _temp.SetBoolOccupied(false);
                    _temp.SetObjectOccupied(null);
                }                
            }
            else if (hit.collider.gameObject.tag == "TeamB")
            {
                var _temp = hit.collider.gameObject.GetComponent<CellInfo>();
                if (_temp.GetObjectOccupied() != null)
                {
                    countB -= 1;
                    var _char = _temp.GetObjectOccupied().GetComponent<NPCBehaviour>();
                    var _meta = GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId);
                    UpdateGUI(TeamB_Price, TeamB_Members, _meta, UpdateGUIType.Decrement, GameManager.Instance.Sandbox);
                    _char.RemoveNPC();
                    _temp.SetBoolOccupied(false);
                    _temp.SetObjectOccupied(null);
                }
                
            }
        }
        else
        {
            // Level mode only clears Team A cells, and the price goes back onto the cash label.
            if (hit.collider.gameObject.tag == "TeamA")
            {
                var _temp = hit.collider.gameObject.GetComponent<CellInfo>();
                if (_temp.GetObjectOccupied() != null)
                {
                    countA -= 1;
                    var _char = _temp.GetObjectOccupied().GetComponent<NPCBehaviour>();
                    var _meta = GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId);
                    UpdateGUI(TeamA_Price, TeamA_Members, _meta, UpdateGUIType.Increment, GameManager.Instance.Sandbox);
                    _char.RemoveNPC();
                    _temp.SetBoolOccupied(false);
                    _temp.SetObjectOccupied(null);
                }
            }
        }
    }

    /// <summary>
    /// Places a unit at the exact hit point on a team's surface, using the same cap and cash checks
    /// as cell placement, and logs and pauses when no prefab is selected.
    /// </summary>
    void OnPlanePlacing(RaycastHit hit)
    {
        // Layer 10 is excluded, so a click on a Team A unit that OnPlaneRemoval has just handled
        // does not also place a new unit at the same point.
        if (hit.collider.CompareTag("TeamA") && hit.collider.gameObject.layer != 10 && hit.collider.gameObject.layer != 5)
        {
            if (GameManager.Instance.Prefab_to_Instantiate != null)
            {
                ClearScreen();
                if (GameManager.Instance.Sandbox)
                {
                    if (countA >= sandboxNumberTeamA)
                    {
                        return;
                    }
                }
                else if (countA >= LevelSpawnNumber[GameManager.Instance.CurrentLevel - 1] || int.Parse(TeamA_Price.text.ToString()) <= 0 || int.Parse(TeamA_Price.text.ToString()) < (GameManager.Instance.PriceOfObjectToInstantiate))
                {
                    return;
                }
                GameManager.Instance.isPlacing = true;
                // Spawns at the hit point, then lifts the unit by 1.5, and air units by a further
                // 8, 9.5 in all.
                var Character = Instantiate(GameManager.Instance.Prefab_to_Instantiate, hit.point, Quaternion.Euler(new Vector3(0, -180, 0)));

                Character.transform.SetParent(TeamAObjects);
                Character.transform.position = new Vector3(Character.transform.position.x, Character.transform.position.y + 1.5f, Character.transform.position.z);
                if (Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithContinueFire || Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithStaticFire)
                {
                    Character.transform.position = new Vector3(Character.transform.position.x, Character.transform.position.y + 8, Character.transform.position.z);
                }
                countA += 1;
                if (GameManager.Instance.Sandbox)
                {
                    UpdateGUI(TeamA_Price, TeamA_Members, GameManager.Instance.MetaOfPlayer, UpdateGUIType.Increment, GameManager.Instance.Sandbox);
                }
                else
                {
                    UpdateGUI(TeamA_Price, TeamA_Members, GameManager.Instance.MetaOfPlayer, UpdateGUIType.Decrement, GameManager.Instance.Sandbox);
                }
                Character.GetComponent<NPCBehaviour>().Team = NPCTeams.TeamA;
                var _type = Character.GetComponent<NPCBehaviourType>().Type;
                AssignCharacterProperties(Character, NPCTeams.TeamA);
            }
            else
            {
                // Debug.Break pauses the editor so a missing prefab is noticed at once.
                Debug.LogError("No Prefab Found in Meta");
                Debug.Break();
            }
        }
        else if (hit.collider.CompareTag("TeamB") && hit.collider.gameObject.layer != 11 && hit.collider.gameObject.layer != 5)
        {
            // Team B is placed only in sandbox mode; otherwise the else branch below logs and
            // pauses.
            if (GameManager.Instance.Prefab_to_Instantiate != null && GameManager.Instance.Sandbox)
            {
                ClearScreen();
                if (countB >= sandboxNumberTeamB)
                {
                    return;
                }
                GameManager.Instance.isPlacing = true;
                // Team B units spawn with no rotation, while Team A units here are turned -180
                // degrees about Y.
                var Character = Instantiate(GameManager.Instance.Prefab_to_Instantiate, hit.point, Quaternion.Euler(new Vector3(0, 0, 0)));
                Character.transform.SetParent(TeamBObjects);
                Character.transform.position = new Vector3(Character.transform.position.x, Character.transform.position.y + 1.5f, Character.transform.position.z);
                if (Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithContinueFire || Character.GetComponent<NPCBehaviourType>().Type == NPCTypes.AirWithStaticFire)
                {
                    Character.transform.position = new Vector3(Character.transform.position.x, Character.transform.position.y + 8, Character.transform.position.z);
                }
                countB += 1;
                UpdateGUI(TeamB_Price, TeamB_Members, GameManager.Instance.MetaOfPlayer, UpdateGUIType.Increment, GameManager.Instance.Sandbox);
                Character.GetComponent<NPCBehaviour>().Team = NPCTeams.TeamB;
                AssignCharacterProperties(Character, NPCTeams.TeamB);
            }
            else
            {
                Debug.LogError("No Prefab Found in Meta");
                Debug.Break();
            }
        }
    }
    /// <summary>
    /// Here layer 10 is treated as a Team A unit and layer 11 as a Team B unit. The hit object
    /// itself is removed. The label change uses the removed unit's own meta, as OnCellRemoval does.
    /// </summary>
    void OnPlaneRemoval(RaycastHit hit)
    {
        
        if (GameManager.Instance.Sandbox)
        {
            if (hit.collider.gameObject.layer == 10)
            {
                countA -= 1;
                var _char = hit.transform.gameObject.GetComponent<NPCBehaviour>();
                UpdateGUI(TeamA_Price, TeamA_Members, GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId), UpdateGUIType.Decrement, GameManager.Instance.Sandbox);
                hit.transform.gameObject.GetComponent<NPCBehaviour>().RemoveNPC();
            }
            else if (hit.collider.gameObject.layer == 11)
            {
                countB -= 1;
                var _char = hit.transform.gameObject.GetComponent<NPCBehaviour>();
                UpdateGUI(TeamB_Price, TeamB_Members, GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId), UpdateGUIType.Decrement, GameManager.Instance.Sandbox);
                hit.transform.gameObject.GetComponent<NPCBehaviour>().RemoveNPC();
            }
        }
        else
        {
            if (hit.collider.gameObject.layer == 10)
            {
                countA -= 1;
                var _char = hit.transform.gameObject.GetComponent<NPCBehaviour>();
                UpdateGUI(TeamA_Price, TeamA_Members, GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId), UpdateGUIType.Increment, GameManager.Instance.Sandbox);
                hit.transform.gameObject.GetComponent<NPCBehaviour>().RemoveNPC();
            }
        }
    }

    /// <summary>
    /// Slides the info and specification panels out and swaps which of the In and Out buttons is
    /// visible, so the placing area is not covered.
    /// </summary>
    void ClearScreen()
    {
        NPCManager.Instance.info.MoveOut();
        NPCManager.Instance.SpecificationInOut.MoveOut();
        NPCManager.Instance.SpecificationInOut.InButton.SetActive(false);
        NPCManager.Instance.SpecificationInOut.OutButton.SetActive(true);
        InButton.SetActive(true);
        OutButton.SetActive(false);      
    }

    /// <summary>
    /// Copies the selected meta's name and stats and GameManager's current ids onto the unit's
    /// AttributesSetter, then lets it apply them.
    /// </summary>
    private void AssignCharacterProperties(GameObject Character, NPCTeams TeamFunc)
    {
        var _charTmpAttributes = Character.GetComponent<AttributesSetter>();
        Character.name = GameManager.Instance.MetaOfPlayer.CharacterName;
        _charTmpAttributes.att.Health = GameManager.Instance.MetaOfPlayer.CharacterAttributes.Health;
        _charTmpAttributes.att.AttackRange = GameManager.Instance.MetaOfPlayer.CharacterAttributes.AttackRange;
        _charTmpAttributes.att.AttackDelay = GameManager.Instance.MetaOfPlayer.CharacterAttributes.AttackDelay;
        _charTmpAttributes.att.Damage = GameManager.Instance.MetaOfPlayer.CharacterAttributes.Damage;
        _charTmpAttributes.characterID = GameManager.Instance.characterId;
        _charTmpAttributes.upgradeID = GameManager.Instance.UpgradeId;
        _charTmpAttributes.Team = TeamFunc;
        // The meta's Speed value is stored as the unit's MoveTorque.
        _charTmpAttributes.att.MoveTorque = GameManager.Instance.MetaOfPlayer.CharacterAttributes.Speed;

        // Applies all values set above to the unit in one step.
        _charTmpAttributes.OverwriteAttributes();
    }

    /// <summary>
    /// In sandbox, clears CanAdd once either team reaches its cap; nothing in this method sets it
    /// back to true.
    /// </summary>
    void CheckCount()
    {
        if (GameManager.Instance.Sandbox)
        {
            if(countA >= sandboxNumberTeamA)
            {
                CanAdd = false;
            }
            if (countB >= sandboxNumberTeamB)
            {
                CanAdd = false;
            }
        }
    }

    #region UI_UPDATE

    /// <summary>
    /// The effect of each type depends on the mode: in sandbox Increment adds a unit and its price,
    /// while in level mode Increment is a refund that lowers the member count.
    /// </summary>
    enum UpdateGUIType
    {
        Increment,
        Decrement
    }
    /// <summary>
    /// Reads the current price and "n/m" count from the labels and shifts both by one unit.
    /// Sandbox, price 120, count "3/10", CoinsPrice 25: Increment gives 145 and "4/10". Level mode,
    /// cash 120, count "3/10": Decrement gives 95 and "4/10", and Increment then restores 120 and
    /// "3/10".
    /// </summary>
    void UpdateGUI(Text Price, Text TeamMembers, CharacterMeta MetaOfPlayer, UpdateGUIType GUIType, bool SandboxMode)
    {
        // \D+ splits on each run of non-digits, so "3/10" gives ["3","10"]; the text must start
        // with a digit, or element 0 is empty and int.Parse throws.
        string[] MemberArray = Regex.Split(TeamMembers.text.ToString(), @"\D+");
        var totalTeam = int.Parse(MemberArray[1]);
        var currentAmount = int.Parse(MemberArray[0]);
        var totalAmount = int.Parse(Price.text.ToString());

        if (SandboxMode)
        {
            if (GUIType == UpdateGUIType.Increment)
            {
                Price.text = (totalAmount + MetaOfPlayer.CharacterAttributes.CoinsPrice) + "";
                TeamMembers.text = (currentAmount + 1) + "/" + totalTeam;
            }
            else if (GUIType == UpdateGUIType.Decrement)
            {
                Price.text = (totalAmount - MetaOfPlayer.CharacterAttributes.CoinsPrice) + "";
                TeamMembers.text = (currentAmount - 1) + "/" + totalTeam;
            }
        }
        else
        {
            if (GUIType == UpdateGUIType.Increment)
            {
                Price.text = (totalAmount + MetaOfPlayer.CharacterAttributes.CoinsPrice) + "";
                TeamMembers.text = (currentAmount - 1) + "/" + totalTeam;
            }
            else if (GUIType == UpdateGUIType.Decrement)
            {
                Price.text = (totalAmount - MetaOfPlayer.CharacterAttributes.CoinsPrice) + "";
                TeamMembers.text = (currentAmount + 1) + "/" + totalTeam;
            }
        }
    }

    /// <summary>
    /// Resets a team's labels for sandbox mode to price 0 and 0 over that team's cap, and changes
    /// nothing outside sandbox. The labels are parsed first, so they must already hold numbers.
    /// </summary>
    void UpdateGUI(Text Price, Text TeamMembers, Team team)
    {
        string[] MemberArray = Regex.Split(TeamMembers.text.ToString(), @"\D+");
        var totalTeam = int.Parse(MemberArray[1]);
        var currentAmount = int.Parse(MemberArray[0]);
        var totalAmount = int.Parse(Price.text.ToString());

        if (GameManager.Instance.Sandbox)
        {
            Price.text = (0) + "";
            if (team == Team.TeamA)
            {
                TeamMembers.text = (0) + "/" + sandboxNumberTeamA;
            }
            else if (team == Team.TeamB)
            {
                TeamMembers.text = (0) + "/" + sandboxNumberTeamB;
            }
        }
    }

    /// <summary>
    /// Sets the level-mode starting labels from the given cash and cap and puts the member count at
    /// 0, e.g. 300 and 6 show "300" and "0/6". The old values are parsed first, so the labels must
    /// already be numeric.
    /// </summary>
    void UpdateGUI(Text Price, Text TeamMembers, int totalAmount, int totalTeam)
    {
        string[] MemberArray = Regex.Split(TeamMembers.text.ToString(), @"\D+");
        var _totalTeam = int.Parse(MemberArray[1]);
        var currentAmount = int.Parse(MemberArray[0]);
        var _totalAmount = int.Parse(Price.text.ToString());

        Price.text = (totalAmount) + "";
        TeamMembers.text = (0) + "/" + totalTeam;
    }
    #endregion

    /// <summary>
    /// Removes every placed unit through NPCManager's team lists, reverses each unit's label
    /// change, zeroes the counters and frees every grid cell.
    /// </summary>
    public void RemoveAll()
    {
        // Walks from the last index, which keeps the earlier indices valid if RemoveNPC takes the
        // unit out of this list.
        for (int i = NPCManager.Instance.TeamA_NPCManager.Count - 1; i >= 0; i--)
        {
            var _char = NPCManager.Instance.TeamA_NPCManager[i].GetComponent<NPCBehaviour>();
            var _meta = GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId);

            // Each unit's price comes off the sandbox total or goes back to the level cash,
            // through the same mode-dependent UpdateGUI types as a single removal.
            if (GameManager.Instance.Sandbox)
            {
                UpdateGUI(TeamA_Price, TeamA_Members, _meta, UpdateGUIType.Decrement, GameManager.Instance.Sandbox);
            }
            else
            {
                UpdateGUI(TeamA_Price, TeamA_Members, _meta, UpdateGUIType.Increment, GameManager.Instance.Sandbox);
            }

            countA = 0;
            _char.RemoveNPC();
        }
        // Frees every cell under GridA, occupied or not, so all of them can be filled again.
        for (int i = 0; i < NPCManager.Instance.GridA.transform.childCount; i++)
        {
            NPCManager.Instance.GridA.transform.GetChild(i).GetComponent<CellInfo>().SetBoolOccupied(false);
            NPCManager.Instance.GridA.transform.GetChild(i).GetComponent<CellInfo>().SetObjectOccupied(null);
        }


        // Team B units are placed only in sandbox, so only then are they removed and GridB
        // cleared.
        if (GameManager.Instance.Sandbox)
        {
            for (int i = NPCManager.Instance.TeamB_NPCManager.Count - 1; i >= 0; i--)
            {
                var _char = NPCManager.Instance.TeamB_NPCManager[i].GetComponent<NPCBehaviour>();
                var _meta = GameMeta.GetCharacterMeta(_char.CharacterId, _char.UpgradeId);

                UpdateGUI(TeamB_Price, TeamB_Members, _meta, UpdateGUIType.Decrement, GameManager.Instance.Sandbox);


                countB = 0;
                _char.RemoveNPC();
            }
            for (int i = 0; i < NPCManager.Instance.GridB.transform.childCount; i++)
            {
                NPCManager.Instance.GridB.transform.GetChild(i).GetComponent<CellInfo>().SetBoolOccupied(false);
                NPCManager.Instance.GridB.transform.GetChild(i).GetComponent<CellInfo>().SetObjectOccupied(null);
            }
        }
    }
}
