/*
 * Drives one battle unit as a set of state handlers. InitializeNPCBehaviour caches the sibling
 * NPCStateManager, NPCAnimator, NPCMovement, NPCWeapon, NPCEvents and NPCBehaviourType components,
 * registers the unit with NPCManager under its team, and starts a coroutine that fires sequential
 * projectiles whenever a target transform is set. The public state methods (Idle, Search, the
 * Chase, Strafe, Attack and Retreat variants, Fly) each decide what the unit does now, mostly from
 * TargetAI_T, TargetAI_B and the squared distance to the target, and pass control on through
 * NPC_State.ChangeNPCState. Timers such as AttackTime, IdleTime and the retreat cooldown grow by a
 * fixed 0.1 per call, so their pace depends on how often the handlers run, not on seconds. The
 * ReceiveDamage variants lower Health and spawn pooled effects; at zero Health they switch to
 * Dead, whose handlers play the configured death effect, unregister the unit and hand its
 * components to the state manager.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// The two opposing sides. RotationAccordingToTeamType turns TeamB units 180 degrees about y, so
/// the two teams start facing each other.
/// </summary>
public enum NPCTeams
{
    TeamA,
    TeamB
}
/// <summary>
/// Every listed component is fetched from this GameObject, by GetComponent in
/// InitializeNPCBehaviour or Dead. RequireComponent keeps them present when this behaviour is added
/// in the editor.
/// </summary>
[RequireComponent(typeof(NPCAnimator))]
[RequireComponent(typeof(NPCBehaviourType))]
[RequireComponent(typeof(NPCStateManager))]
[RequireComponent(typeof(NPCEvents))]
[RequireComponent(typeof(NPCWeapon))]
[RequireComponent(typeof(NPCMovement))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(AudioSource))]
public class NPCBehaviour : MonoBehaviour
{
    [Header("MainMenu")]
    public bool IsForMainMenu;

    [Header("NPC Attributes")]
    public int ID;
    public NPCTeams Team;
    public AudioClip Clip;
    public int CharacterId;
    public int UpgradeId;
    public SkinnedMeshRenderer Rend;
    /// <summary>
    /// Subtracted from the renderer-based AttackRange before that range is halved. Only used when
    /// UpdateAttackRangeBaseOnRenderer is set.
    /// </summary>
    [Range(0.1f, 100f)] public float Offset;
    public GameObject DamagePrefab;
    /// <summary>
    /// Counter kept alongside NPCAttackers. AssignAttacker and RemoveAttacker change it,
    /// DecreaseAttacker lowers it while pruning, and every retreat resets it to zero.
    /// </summary>
    public int CurrentAttackers = 0;
    [Space(10)]
    public bool canthrowBomb;

    /// <summary>
    /// Units registered through AssignAttacker as attacking this one. Whether the list is empty
    /// decides the last flag LookForTarget passes to NPCManager.FindNearestNPC.
    /// </summary>
    public List<NPCs> NPCAttackers;
    [Header("Base Attributes")]
    public float Health = 100f;
    public float Damage = 100f;
    [Header("Attack Attributes")]
    [Range(0f, 5000f)] public float AttackRange = 50f;
    /// <summary>
    /// Also compared against a squared distance, but only by ChaseAir, and it is not halved.
    /// </summary>
    [Range(0f, 5000f)] public float StrafeRange = 50f;
    public int MaxAttackers = 3;
    /// <summary>
    /// Minimum dot product between the unit's forward vector and the unit direction to the target.
    /// The default 0.5 allows firing only while the target is within about 60 degrees of forward.
    /// </summary>
    public float AttackerAngle = 0.5f;
    [Space(10)]
    [Tooltip("For Air without delay set it to approach to zero")]
    public float AttackDelay = 2f;
    /// <summary>
    /// Used as a counter by Idle. The default 0.5 already meets Idle's threshold, so the first Idle
    /// call moves on at once.
    /// </summary>
    public float IdleTime = 0.5f;
    public float AttackTime;
    /// <summary>
    /// Multiplied by Time.deltaTime to form the LerpAngle factor in LookAtTarget.
    /// </summary>
    public float lookAtSpeed = 200f;

    [Header("AI Attributes")]
    public Transform TargetAI_T;
    public NPCBehaviour TargetAI_B;
    /// <summary>
    /// Squared distance from the last DistanceToTarget call.
    /// </summary>
    public float distanceToTarget = 0f;
    /// <summary>
    /// Dot product from the last LookAtTarget call, ranging from 1 when the target is straight
    /// ahead to -1 when it is directly behind.
    /// </summary>
    public float angleToTarget = 0f;
    
    private NPCStateManager NPC_State;
    private NPCAnimator NPC_Anim;
    private NPCMovement NPC_Mover;
    private NPCWeapon NPC_Weapon;
    private NPCEvents NPC_Events;
    private NPCBehaviourType NPC_BehaviourType;

    public float SearchDelay;
    bool pauseRoutine;

    [Header("Updrage Mesh")]
    public GameObject[] Levels;
    [Header("Ships Attribute")]
    public List<NPCBehaviour> PlaneStoppingPoint;
    public bool ShowBloodOnGround;
    /// <summary>
    /// When set, AttackRange is derived from the size of the Rend bounds instead of the inspector
    /// value.
    /// </summary>
    public bool UpdateAttackRangeBaseOnRenderer;
    public Sprite HUDBG;
    public Color HUDBGColor;
    public Color HUDTextColor;
    bool updateTargetBool = true;
    Vector3 directionToTarget;
    /// <summary>
    /// This unit's own transform, set when it registers with NPCManager. All distance and turning
    /// code measures from it, so it must be set before any state handler runs.
    /// </summary>
    Transform Self;
    AudioSource Source;
    /// <summary>
    /// Full and half of NPC_Mover.MoveSpeed, read after NPC_Mover.Init. Chasing uses the full speed
    /// and strafing the half.
    /// </summary>
    float speed;
    float strafespeed;
    HUDCanvas HUD;
    /// <summary>
    /// Retreat trigger for AttackCars: retreatdelay is AttackDelay plus 2, for example 4 when
    /// AttackDelay is 2. The counter gains 0.1 on each facing, in-range AttackCars call.
    /// </summary>
    float retreatdelay;
    float retreatdelaycounter;

    /// <summary>
    /// Scale applied to ground blood splats. It stays (0,0,0) unless ShowBloodOnGround is set
    /// during initialization.
    /// </summary>
    Vector3 ScaleNew = new Vector3();
    List<SkinnedMeshRenderer> skin_mesh;
    List<MeshRenderer> mesh_renderer;
    /// <summary>
    /// Climb counter for Fly, compared with NPC_BehaviourType.moveUpTime.
    /// </summary>
    float moveUptime = 0;
    float moveDowntime = 0;

    [HideInInspector] public BoxCollider boxCol;
    float scale;

    /// <summary>
    /// When assigned, LookAtTarget turns this object toward the target instead of the unit's body.
    /// </summary>
    public GameObject NewLookAtTarget;
        
    bool tmp = false;

    /// <summary>
    /// Transform of the most recently spawned floating damage number.
    /// </summary>
    private Transform PoolManagePrefab;
    /// <summary>
    /// Read once when StartShooting begins, so changing it later does not stop or start a running
    /// loop.
    /// </summary>
    public bool DontShoot = false;

    /// <summary>
    /// Bounds in seconds of the random wait between shots in StartShooting.
    /// </summary>
    [Range(0.1f, 2f)] public float MinDelay = 0.1f;
    [Range(2f, 5f)] public float MaxDelay = 2f;

    /// <summary>
    /// Handle to the StartShooting coroutine, kept so Dead can stop it.
    /// </summary>
    Coroutine shootingRoutine;


    /// <summary>
    /// Configures the child HUDCanvas from this unit's upgrade id and colours, then refreshes it.
    /// It throws if no HUDCanvas exists among the children.
    /// </summary>
    void Start()
	{
		HUD = GetComponentInChildren<HUDCanvas>();
		HUD.UpgradeNumberFromBehaviour = UpgradeId;
		HUD.BGfromSprite = HUDBG;
		HUD.BG.color = HUDBGColor;
		HUD.UpgradeNumber.color = HUDTextColor;
		HUD.UpdateInfo();
	}

	/// <summary>
	/// One-time setup that must run before any state handler. It picks the upgrade mesh, caches and
	/// initializes the sibling components, registers with NPCManager and derives the speeds and
	/// ranges. It then starts the shooting coroutine.
	/// </summary>
	public void InitializeNPCBehaviour()
    {
        #region variables
        skin_mesh = new List<SkinnedMeshRenderer>();
        mesh_renderer = new List<MeshRenderer>();
        // SetActive(false) hides the other upgrade levels at once. DeleteExtraUpgradeMesh below
        // destroys them, and Destroy only takes effect after the current update loop.
        SwapingMeshForUpgrade();
        NPC_State = GetComponent<NPCStateManager>();
        NPC_Anim = GetComponent<NPCAnimator>();
        NPC_Mover = GetComponent<NPCMovement>();
        NPC_Weapon = GetComponent<NPCWeapon>();
        // The weapon receives this behaviour before the animator and mover are initialized.
        NPC_Weapon.Init(this);
        NPC_Anim.Init();
        NPC_Mover.Init();
        ID = GetInstanceID();
        NPC_Events = GetComponent<NPCEvents>();
        NPC_BehaviourType = GetComponent<NPCBehaviourType>();
        // Sets Self to this object's transform and registers the unit in NPCManager's list for its
        // team.
        ChangeLookAtTargetAccordingToObjectAndAssigning(gameObject);
        DeleteExtraUpgradeMesh();
        RotationAccordingToTeamType();
        Source = GetComponent<AudioSource>();
        // Read after NPC_Mover.Init, so the speeds reflect the mover's initialized MoveSpeed.
        speed = NPC_Mover.MoveSpeed;
        strafespeed = NPC_Mover.MoveSpeed / 2;
        retreatdelay = AttackDelay + 2;
        GetComponentsInChildren(skin_mesh);
        GetComponentsInChildren(mesh_renderer);
        if (UpdateAttackRangeBaseOnRenderer)
        {
            // Squared length of the bounds size, minus Offset. For example, a size of (2,2,4)
            // gives 4+4+16 = 24; with Offset 4 that is 20, and after the halving below, 10.
            AttackRange = Rend.bounds.size.sqrMagnitude - Offset;
        }
        // Starting AttackTime at AttackDelay lets the first facing, in-range attack call fire
        // immediately instead of waiting a full delay.
        AttackTime = AttackDelay;

        if (ShowBloodOnGround)
        {
            // The bounds diagonal divided by 6.4. A diagonal of 6.4 gives a splat scale of
            // (1,1,1), and 12.8 gives (2,1,2).
            scale = Rend.bounds.size.magnitude;
            scale /= 6.4f;
            ScaleNew = new Vector3(scale, 1, scale);
        }
        #endregion

        // Runs for the unit's whole life alongside the state handlers, firing on its own random
        // timing rather than on AttackTime.
        shootingRoutine = StartCoroutine(StartShooting());
        
        // Throws if no DamageIndicator exists among the children.
        GetComponentInChildren<DamageIndicator>().gameObject.SetActive(false);
        // Applied after the renderer-based value, so the halving covers both sources of
        // AttackRange.
        AttackRange *= 0.5f;
    }

	/// <summary>
	/// Destroys every Levels entry whose numeric name differs from UpgradeId, leaving only the
	/// chosen upgrade mesh.
	/// </summary>
	private void DeleteExtraUpgradeMesh()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			if (UpgradeId != int.Parse(Levels[i].name))
			{

				if (Levels[i] != null)
                    Destroy(Levels[i]);

			}
		}
	}

	/// <summary>
	/// Deactivates every Levels entry whose numeric name differs from UpgradeId.
	/// </summary>
	private void SwapingMeshForUpgrade()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			if (UpgradeId != int.Parse(Levels[i].name))
			{
				if (Levels[i] != null)
					Levels[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Caches the given object's transform as Self and adds this unit to NPCManager's list for its
	/// team.
	/// </summary>
	void ChangeLookAtTargetAccordingToObjectAndAssigning(GameObject NewLookAtObject)
    {
        Self = NewLookAtObject.GetComponent<Transform>();
        NPCManager.Instance.AddToNPCList(Team, this, Self);
    }

    /// <summary>
    /// Sets an absolute rotation: identity for TeamA and a 180 degree yaw for TeamB.
    /// </summary>
    void RotationAccordingToTeamType()
    {
        switch (Team)
        {
            case NPCTeams.TeamA:
                transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                break;

            case NPCTeams.TeamB:
                transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                break;
        }
    }

	public NPCBehaviourType GetBehaviouType()
	{
		return NPC_BehaviourType;
	}

	public NPCStateManager GetStateMachine()
	{
		return NPC_State;
	}

    public NPCAnimator GetAnimator()
    {
        return NPC_Anim;
    }

    public NPCMovement GetNPCMovement()
    {
        return NPC_Mover;
    }

    /// <summary>
    /// Climb step. Each call adds 0.1 to moveUptime and keeps the mover heading upward, so it
    /// returns to Idle after roughly moveUpTime divided by 0.1 calls.
    /// </summary>
    public void Fly()
    {
        moveUptime += 0.1f;
        NPC_Mover.MoveSpeed = speed;
        NPC_Mover.StartMovement(TargetAI_T, false, true, false);
        NPC_BehaviourType.InAir = true;
        if (moveUptime >= NPC_BehaviourType.moveUpTime)
        {

            moveUptime = 0;
            NPC_State.ChangeNPCState(NPCStates.Idle);

        }
        

    }

    /// <summary>
    /// Starts the descending movement and marks the unit as no longer in the air.
    /// </summary>
    public void FlyDown()
    {
        NPC_Mover.StartMovement(TargetAI_T, false, false, true);
        NPC_BehaviourType.InAir = false;
    }
        

    /// <summary>
    /// Waiting step. Outside the main menu it drops both targets, and once IdleTime reaches 0.5
    /// (about five calls after a reset) it moves on to Search. In the same call, that later
    /// ChangeNPCState follows the Idle one.
    /// </summary>
    public void Idle()
    {

        if (!IsForMainMenu)
        {
            TargetAI_T = null;
            TargetAI_B = null;
        }
        NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
        NPC_State.ChangeNPCState(NPCStates.Idle);
        IdleTime += 0.1f;

        if(IdleTime >= 0.5)
        {
            IdleTime = 0;
            if (!IsForMainMenu)
            {
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
            else
            {
                if (TargetAI_B == null)
                    NPC_State.ChangeNPCState(NPCStates.Idle);
                else
                    NPC_State.ChangeNPCState(NPCStates.Attack);
            }
        }
    }

	#region AttackersRegion

	/// <summary>
	/// Nulls both targets and prunes NPCAttackers entries whose AI reads as null, which includes
	/// destroyed Unity objects.
	/// </summary>
	private void RefreshAttackersList()
    {
        TargetAI_T = null;
        TargetAI_B = null;

        for (int i = 0; i < NPCAttackers.Count; i++)
        {
            if(NPCAttackers[i].AI == null)
            {
                NPCAttackers.RemoveAt(i);
                // Stepping i back keeps the entry that shifted into the freed slot from being
                // skipped.
                i--;
                DecreaseAttacker();
            } 
        }
    }

    /// <summary>
    /// Lowers CurrentAttackers by one, but never below zero.
    /// </summary>
    void DecreaseAttacker()
    {
        if (CurrentAttackers <= 0)
        {
            CurrentAttackers = 0;
        }
        else
        {
            CurrentAttackers -= 1;
        }
    }

    
    /// <summary>
    /// Asks NPCManager for the nearest unit relative to Self and this team, passing true when this
    /// unit has attackers. Only TargetAI_T is filled here. The return value reports whether any
    /// transform came back.
    /// </summary>
    bool LookForTarget()
    {
        TargetAI_T = null;
        TargetAI_B = null;
        if (NPCAttackers.Count == 0)
        {
            TargetAI_T = NPCManager.Instance.FindNearestNPC(Team, Self, this, false);
        }
        else
        {
            TargetAI_T = NPCManager.Instance.FindNearestNPC(Team, Self, this, true);
        }
        return TargetAI_T == null ? false : true;
    }

    /// <summary>
    /// Target lookup for ground units. If a target is found it starts moving and switches to Chase;
    /// otherwise it stops and switches to Idle.
    /// </summary>
    public void Search()
    {
        NPC_Events.OnStartSearching.Invoke();
        // Through RefreshAttackersList, this resets TargetAI_T and TargetAI_B to null before the
        // check below.
        ClearAttackerList();
        if (TargetAI_B == null)
        {
            NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
            if (!LookForTarget())
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Idle);
            }
            else
            {
                NPC_Mover.StartMovement(TargetAI_T, true, false, false);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            NPC_Mover.StartMovement(TargetAI_T, true, false, false);
            NPC_State.ChangeNPCState(NPCStates.Chase);
        }
        

    }

    /// <summary>
    /// Same as Search, except that when nothing is found it neither stops the mover nor changes
    /// state.
    /// </summary>
    public void SearchAir()
    {
        NPC_Events.OnStartSearching.Invoke();
        ClearAttackerList();
        if (TargetAI_B == null)
        {
            NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
            if (!LookForTarget())
            {
            }
            else
            {
                NPC_Mover.StartMovement(TargetAI_T, true, false, false);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            NPC_Mover.StartMovement(TargetAI_T, true, false, false);
            NPC_State.ChangeNPCState(NPCStates.Chase);
        }
    }
    #endregion
   #region Chase
    /// <summary>
    /// Ground chase. Beyond AttackRange it keeps full speed with the chase animation and stays in
    /// Chase; within range it stops and switches to Attack. Without TargetAI_B it stops, shows idle
    /// and returns to Search.
    /// </summary>
    public void Chase()
    {
        pauseRoutine = true;
        updateTargetBool = true;
        if(TargetAI_B != null)
        {
            if (DistanceToTarget() > AttackRange && TargetAI_B != null)
            {
                NPC_Mover.MoveSpeed = speed;
                NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
            else if (DistanceToTarget() <= AttackRange && TargetAI_B != null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Attack);
            }
            else if (TargetAI_B == null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
       
        
    }

    /// <summary>
    /// Like Chase, but on reaching range it switches to Attack without stopping the mover. When the
    /// target is lost, it does not reset the animator to idle.
    /// </summary>
    public void ChaseCavalry()
    {
        pauseRoutine = true;
        updateTargetBool = true;
        if (TargetAI_B != null)
        {
            if (DistanceToTarget() > AttackRange && TargetAI_B != null)
            {
                NPC_Mover.MoveSpeed = speed;
                NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
            else if (DistanceToTarget() <= AttackRange && TargetAI_B != null)
            {
                NPC_State.ChangeNPCState(NPCStates.Attack);
            }
            else if (TargetAI_B == null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }


    }

    /// <summary>
    /// Air chase measured against StrafeRange instead of AttackRange. Within that range it hands
    /// over to Strafe, not Attack.
    /// </summary>
    public void ChaseAir()
    {
        pauseRoutine = true;
        updateTargetBool = true;
        if(TargetAI_B != null)
        {
            if (DistanceToTarget() > StrafeRange && TargetAI_B != null)
            {
                if (NPC_BehaviourType.Type == NPCTypes.AirWithContinueFire)
                {
                    NPC_Mover.RotateSpeed = NPC_BehaviourType.AttackRotateSpeed;
                }
                NPC_Mover.MoveSpeed = speed;
                NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
                NPC_State.ChangeNPCState(NPCStates.Chase);

            }
            else if (DistanceToTarget() <= StrafeRange && TargetAI_B != null)
            {
                NPC_State.ChangeNPCState(NPCStates.Strafe);
            }
            else if (TargetAI_B == null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }

    /// <summary>
    /// Like ChaseCavalry, but it leaves the pauseRoutine and updateTargetBool fields untouched.
    /// </summary>
    public void ChaseCars()
    {
        if(TargetAI_B != null)
        {
            if (DistanceToTarget() > AttackRange && TargetAI_B != null)
            {
                NPC_Mover.MoveSpeed = speed;
                NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
                NPC_State.ChangeNPCState(NPCStates.Chase);

            }
            else if (DistanceToTarget() <= AttackRange && TargetAI_B != null)
            {
                NPC_State.ChangeNPCState(NPCStates.Attack);
            }
            else if (TargetAI_B == null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }
    #endregion
    #region Strafe
    /// <summary>
    /// Returns the squared distance from Self to TargetAI_T, which avoids a square root; all range
    /// fields are compared against this value. For example, a target at offset (3,0,4) gives 25. It
    /// returns 0 when both targets are null.
    /// </summary>
    float DistanceToTarget()
    {
        if (TargetAI_T != null || TargetAI_B != null)
        {
            directionToTarget = TargetAI_T.position - Self.position;
            distanceToTarget = directionToTarget.sqrMagnitude;
            return distanceToTarget;
        }
        else
            return 0;
    }


	/// <summary>
	/// Approach at strafe speed, half of MoveSpeed, until within AttackRange; then it stops and
	/// switches to Attack. Without TargetAI_B it returns to Search.
	/// </summary>
	public void Strafe()
    {

        if(TargetAI_B != null)
        {
            if (DistanceToTarget() > AttackRange && TargetAI_B != null)
            {
                NPC_Mover.MoveSpeed = strafespeed;
                NPC_Anim.UpdateAnimator(NPC_Anim.StrafeState);
                NPC_State.ChangeNPCState(NPCStates.Strafe);

            }
            else if (DistanceToTarget() <= AttackRange && TargetAI_B != null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Attack);
            }
            else if (TargetAI_B == null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
        
    }

    /// <summary>
    /// Like Strafe, but it enters Attack without stopping the mover.
    /// </summary>
    public void StrafeAir()
    {

        if(TargetAI_B != null)
        {
            if (DistanceToTarget() > AttackRange && TargetAI_B != null)
            {
                NPC_Mover.MoveSpeed = strafespeed;
                NPC_Anim.UpdateAnimator(NPC_Anim.StrafeState);
                NPC_State.ChangeNPCState(NPCStates.Strafe);

            }
            else if (DistanceToTarget() <= AttackRange && TargetAI_B != null)
            {
                NPC_State.ChangeNPCState(NPCStates.Attack);
            }
            else if (TargetAI_B == null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }
    #endregion

    /// <summary>
    /// Turns only the yaw of NewLookAtTarget, or of Self, toward TargetAI_T. It returns the dot
    /// product of the forward vector and the unit direction, which is the cosine of the angle
    /// between them. Height difference counts in that direction, so a target far above or below
    /// lowers the value. TargetAI_T must not be null.
    /// </summary>
    float LookAtTarget()
    {
        if (NewLookAtTarget)
        {
            var lookRot = Quaternion.LookRotation(TargetAI_T.position - NewLookAtTarget.transform.position);
            float ybb;
            // The y angle turns the short way round where it wraps, for example from 350 to 10
            // through 0. A speed factor times deltaTime of 1 or more snaps straight to the target
            // angle.
            ybb = Mathf.LerpAngle(NewLookAtTarget.transform.rotation.eulerAngles.y, lookRot.eulerAngles.y, Time.deltaTime * lookAtSpeed);

           
            NewLookAtTarget.transform.rotation = Quaternion.Euler(new Vector3(NewLookAtTarget.transform.rotation.eulerAngles.x, ybb, NewLookAtTarget.transform.rotation.eulerAngles.z));

            
            // This local shadows the field of the same name, so the field keeps the value written
            // by DistanceToTarget.
            Vector3 directionToTarget = (TargetAI_T.position - NewLookAtTarget.transform.position).normalized;
            angleToTarget = Vector3.Dot(directionToTarget, NewLookAtTarget.transform.forward);
            return angleToTarget;
        }
        else
        {
            var lookRot = Quaternion.LookRotation(TargetAI_T.position - Self.position);
            float yDegree;
            // At the default lookAtSpeed of 200 and a 0.02 s frame, the factor is 4, so the body
            // snaps to face the target each call.
            yDegree = Mathf.LerpAngle(Self.rotation.eulerAngles.y, lookRot.eulerAngles.y, Time.deltaTime * lookAtSpeed);


            Self.rotation = Quaternion.Euler(new Vector3(Self.rotation.eulerAngles.x, yDegree, Self.rotation.eulerAngles.z));

            Vector3 directionToTargetIs = (TargetAI_T.position - Self.position).normalized;
            angleToTarget = Vector3.Dot(directionToTargetIs, Self.forward);
            return angleToTarget;
        }
    }

    #region Attack
    /// <summary>
    /// Ground attack. The facing check itself turns the unit, so a call that fails it still rotates
    /// toward the target. Once facing and holding both targets, AttackTime grows by 0.1 per call,
    /// and at AttackDelay it plays one of two attack animations, fires at TargetAI_T and plays the
    /// clip.
    /// </summary>
    public void Attack()
    {
        
        if (TargetAI_T != null)
        {
            NPC_Events.OnStartAttacking.Invoke();
            pauseRoutine = false;
            updateTargetBool = false;
            if (DistanceToTarget() <= AttackRange)
            {
                if (LookAtTarget() > AttackerAngle)
                {
                    if (TargetAI_T != null && TargetAI_B != null)
                    {
                        AttackTime += 0.1f;
                        if (AttackTime >= AttackDelay)
                        {

                            // Random.Range with integers excludes the upper bound, so this picks 1
                            // or 2 with equal odds.
                            switch (Random.Range(1, 3))
                            {
                                case 1:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState);
                                    break;
                                case 2:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState1);
                                    break;
                            }
                            AttackTime = 0;

                            NPC_Weapon.Target = TargetAI_T;
                            NPC_Weapon.FireWeapon();

                            if (Clip != null)
                            {
                                // Each shot plays at a random volume between 0.3 and 0.8, and the
                                // value stays on the AudioSource for later shots.
                                float randVol = Random.Range(0.3f, 0.8f);
                                Source.volume = randVol;

                                Source.PlayOneShot(Clip);
                            }
                        }
                    }
                    else
                    {
                        NPC_Mover.StopMovement();
                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
            }
            else if (DistanceToTarget() > AttackRange)
            {
                NPC_Mover.StartMovement(TargetAI_T, true, false, false);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }

    /// <summary>
    /// Cavalry charge. After a shot it makes sure a retreat point exists and switches to Retreat.
    /// The point is created as a child of Self at RetreatPointOffset along local z, and
    /// RetreatForwardCavalry relies on it being there.
    /// </summary>
    public void AttackCavalry()
    {
        if (TargetAI_T != null)
        {
            NPC_Events.OnStartAttacking.Invoke();
            pauseRoutine = false;
            updateTargetBool = false;
            if (DistanceToTarget() <= AttackRange)
            {
                if (LookAtTarget() > AttackerAngle)
                {
                    if (TargetAI_T != null && TargetAI_B != null)
                    {
                        AttackTime += 0.1f;
                        if (AttackTime >= AttackDelay)
                        {
                            AttackTime = 0;
                          
                            NPC_Weapon.FireWeapon();

                            if (Clip != null)
                            {
                                
                                Source.PlayOneShot(Clip);
                            }
                            if(NPC_BehaviourType.RetreatPoint == null)
                            {
                                Vector3 RetreatPoint = new Vector3(0, 0, NPC_BehaviourType.RetreatPointOffset);
                                NPC_BehaviourType.RetreatPoint = Instantiate(NPCManager.Instance.offsetPoint, Self).transform;
                                NPC_BehaviourType.RetreatPoint.localPosition = RetreatPoint;
                            }

                            NPC_State.ChangeNPCState(NPCStates.Retreat);
                        }
                    }
                    else
                    {
                        NPC_Mover.StopMovement();
                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
            }
            else if (DistanceToTarget() > AttackRange)
            {
                NPC_Mover.StartMovement(TargetAI_T, true, false, false);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }

	/// <summary>
	/// Ranged attack with a wind-up: once AttackTime passes 85% of AttackDelay, it starts an attack
	/// animation if neither attack state is playing on layer 0. With AttackDelay 2, that happens
	/// near AttackTime 1.8, and the shot follows at 2.
	/// </summary>
	public void AttackRanged()
	{
		if (TargetAI_T != null)
		{
			NPC_Events.OnStartAttacking.Invoke();
			pauseRoutine = false;
			updateTargetBool = false;
			if (DistanceToTarget() <= AttackRange)
			{
				if (LookAtTarget() > AttackerAngle)
				{
					if (TargetAI_T != null && TargetAI_B != null)
					{
						AttackTime += 0.1f;
						if (AttackTime / AttackDelay > 0.85f)
						{


                            int rand = Random.Range(1, 3);

                            if (NPC_Anim.Anim != null)
                            {
                                switch (rand)
                                {
                                    case 1:
                                        if (!NPC_Anim.Anim.GetCurrentAnimatorStateInfo(0).IsName(NPC_Anim.AttackState) && !NPC_Anim.Anim.GetCurrentAnimatorStateInfo(0).IsName(NPC_Anim.AttackState1))
                                        {
                                            // The first attack animation is always a normal shot,
                                            // so any bomb flag left from an earlier throw is
                                            // cleared.
                                            NPC_Weapon.throwingbomb = false;
                                            NPC_Anim.UpdateAnimator(NPC_Anim.AttackState);
                                        }
                             
                                        break;
                                    case 2:
                                        if (!NPC_Anim.Anim.GetCurrentAnimatorStateInfo(0).IsName(NPC_Anim.AttackState))
                                        {
                                            if (!NPC_Anim.Anim.GetCurrentAnimatorStateInfo(0).IsName(NPC_Anim.AttackState1))
                                            {
                                      
                                                NPC_Anim.UpdateAnimator(NPC_Anim.AttackState1);
                                                if (canthrowBomb)
                                                {
                                                    // The second animation turns into a bomb throw only
                                                    // for units with canthrowBomb set.
                                                    NPC_Weapon.throwingbomb = true;
                                                }
                                            }
                                        }
                              
                                        break;
                                }
                            }
                        }
						if (AttackTime >= AttackDelay)
						{
							AttackTime = 0;

							NPC_Weapon.FireWeapon();
                            // Kamikaze units switch to Dead right after firing.
                            FilterKamikaze();
							if (Clip != null)
							{
                                
								Source.PlayOneShot(Clip);
							}
						}
					}
					else
					{
						NPC_Mover.StopMovement();
						NPC_State.ChangeNPCState(NPCStates.Search);
					}
				}
			}
			else if (DistanceToTarget() > AttackRange)
			{
				NPC_Mover.StartMovement(TargetAI_T, true, false, false);
				NPC_State.ChangeNPCState(NPCStates.Chase);
			}
		}
		else
		{
			NPC_Mover.StopMovement();
			NPC_State.ChangeNPCState(NPCStates.Search);
		}
	}

	/// <summary>
	/// Air attack run. The wind-up animation is started with no check of the animator state, and
	/// after each shot the unit switches to Retreat.
	/// </summary>
	public void AttackAir()
    {
        if (TargetAI_T != null)
        {
            NPC_Events.OnStartAttacking.Invoke();
            pauseRoutine = false;
            updateTargetBool = false;
            if (DistanceToTarget() <= AttackRange)
            {
                if (LookAtTarget() > AttackerAngle)
                {
                    if (TargetAI_T != null && TargetAI_B != null)
                    {
                        AttackTime += 0.1f;
                        if (AttackTime / AttackDelay > 0.85f)
                        {
                            switch (Random.Range(1, 3))
                            {
                                case 1:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState);
                                    break;
                                case 2:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState1);
                                    break;
                            }
                        }
                        if (AttackTime >= AttackDelay)
                        {

                            AttackTime = 0;

                            NPC_Weapon.FireWeapon();

                            if (Clip != null)
                            {
                                
                                Source.PlayOneShot(Clip);
                            }
                            NPC_State.ChangeNPCState(NPCStates.Retreat);
                        }
                    }
                    else
                    {
                        NPC_Mover.StopMovement();
                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
            }
            else if (DistanceToTarget() > AttackRange)
            {
                NPC_Mover.StartMovement(TargetAI_T, true, false, false);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }

    /// <summary>
    /// Vehicle attack. It fires on the same AttackTime rhythm, and separately switches to Retreat
    /// once retreatdelaycounter reaches retreatdelay. With AttackDelay 2, that is about 40 facing,
    /// in-range calls, whether or not a shot has just fired.
    /// </summary>
    public void AttackCars()
    {
        if (TargetAI_T != null)
        {
            NPC_Events.OnStartAttacking.Invoke();
            pauseRoutine = false;
            updateTargetBool = false;
            if (DistanceToTarget() <= AttackRange)
            {
                if (LookAtTarget() > AttackerAngle)
                {
                    if (TargetAI_T != null && TargetAI_B != null)
                    {
                        AttackTime += 0.1f;
                        retreatdelaycounter += 0.1f;
                        if (AttackTime / AttackDelay > 0.85f)
                        {
                            switch (Random.Range(1, 3))
                            {
                                case 1:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState);
                                    break;
                                case 2:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState1);
                                    break;
                            }
                        }
                        if (AttackTime >= AttackDelay)
                        {

                            AttackTime = 0;

                            NPC_Weapon.FireWeapon();

                            if (Clip != null)
                            {
                                
                                Source.PlayOneShot(Clip);
                            }
                        }
                        if (retreatdelaycounter >= retreatdelay)
                        {
                            retreatdelaycounter = 0;
                            NPC_State.ChangeNPCState(NPCStates.Retreat);
                        }
                    }
                    else
                    {
                        NPC_Mover.StopMovement();
                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
            }
            else if (DistanceToTarget() > AttackRange)
            {
                NPC_Mover.StartMovement(TargetAI_T, true, false, false);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }

    /// <summary>
    /// Switches to Dead only for the Kamikaze era; every other era leaves the state unchanged.
    /// </summary>
    public void FilterKamikaze()
    {
        var types = NPC_BehaviourType.Era;
        switch (types)
        {
            case NPCEra.Kamikaze:
                NPC_State.ChangeNPCState(NPCStates.Dead);
                break;

            default:
                return;
        }
    }
    #endregion
    #region Retreat
    /// <summary>
    /// Forward retreat. It drops all attackers and targets and adds 0.1 to the shared cooldown. On
    /// the first call it creates a retreat point RetreatPointOffset ahead on local z and detaches
    /// it, so the point stays fixed in the world while the unit moves toward it. When cooldown
    /// reaches retreatCoolDown, for example after about 30 calls at 3, it destroys the point and
    /// returns to Search.
    /// </summary>
    public void RetreatForward()
    {
        RefreshAttackersList();
        NPCAttackers.TrimExcess();
        NPCAttackers.Clear();
        CurrentAttackers = 0;
        NPC_BehaviourType.cooldown += 0.1f;
        if (NPC_BehaviourType.RetreatPoint == null)
        {
            Vector3 RetreatPoint = new Vector3(0, 0, NPC_BehaviourType.RetreatPointOffset);
            NPC_BehaviourType.RetreatPoint = Instantiate(NPCManager.Instance.offsetPoint, Self).transform;
            NPC_BehaviourType.RetreatPoint.localPosition = RetreatPoint;
            // Detaching after setting localPosition keeps the world position computed relative to
            // the unit at this moment.
            NPC_BehaviourType.RetreatPoint.parent = null;
            NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
            NPC_Mover.StartMovement(NPC_BehaviourType.RetreatPoint, true, false, false);
            if (NPC_BehaviourType.Type == NPCTypes.AirWithContinueFire)
            {
                NPC_Mover.RotateSpeed = NPC_BehaviourType.rotatespeed;
            }
        }
        

        if (NPC_BehaviourType.cooldown >= NPC_BehaviourType.retreatCoolDown)
        {
            NPC_BehaviourType.cooldown = 0f;
            NPC_State.ChangeNPCState(NPCStates.Search);
            NPC_BehaviourType.RetreatPoint.GetComponent<DestroyObject>().DestroyItself();
            NPC_BehaviourType.RetreatPoint = null;
        }
        
    }
    /// <summary>
    /// Retreat toward the point AttackCavalry created, so RetreatPoint must already be set. On
    /// every call it detaches the point and restarts the movement and chase animation, unlike
    /// RetreatForward, which does this once.
    /// </summary>
    public void RetreatForwardCavalry()
    {
        RefreshAttackersList();
        NPCAttackers.TrimExcess();
        NPCAttackers.Clear();
        CurrentAttackers = 0;
        NPC_BehaviourType.cooldown += 0.1f;

            NPC_BehaviourType.RetreatPoint.parent = null;
            NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
            NPC_Mover.StartMovement(NPC_BehaviourType.RetreatPoint, true, false, false);
            if (NPC_BehaviourType.Type == NPCTypes.AirWithContinueFire)
            {
                NPC_Mover.RotateSpeed = NPC_BehaviourType.rotatespeed;
            }
        


        if (NPC_BehaviourType.cooldown >= NPC_BehaviourType.retreatCoolDown)
        {
            NPC_BehaviourType.cooldown = 0f;
            NPC_State.ChangeNPCState(NPCStates.Search);
            NPC_BehaviourType.RetreatPoint.GetComponent<DestroyObject>().DestroyItself();
            NPC_BehaviourType.RetreatPoint = null;
        }
    }

    /// <summary>
    /// Return flight to NPC_BehaviourType.LandingPoint. Each call re-issues the movement, and it
    /// hands over to FlyDown once the unit is over the point.
    /// </summary>
    public void RetreatForwardGoesDown()
    {
        RefreshAttackersList();
        NPCAttackers.TrimExcess();
        NPCAttackers.Clear();
        CurrentAttackers = 0;
        NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
        NPC_Mover.StartMovement(NPC_BehaviourType.LandingPoint, true, false, false);
        if (NPC_BehaviourType.Type == NPCTypes.AirWithContinueFire)
        {
            NPC_Mover.RotateSpeed = NPC_BehaviourType.rotatespeed;
        }

        if(NPC_BehaviourType.LandingPoint != null)
        {
            // Landing starts once the point is within 0.2 on both x and z.
            if (Mathf.Abs(NPC_BehaviourType.LandingPoint.position.x - Self.position.x) < 0.2f && Mathf.Abs(NPC_BehaviourType.LandingPoint.position.z - Self.position.z) < 0.2f)
            {
                NPC_State.ChangeNPCState(NPCStates.FlyDown);
            }
        }
    }

    /// <summary>
    /// Like RetreatForward, but the point is placed RetreatPointOffset behind the unit on local z,
    /// and the mover is started with false as its second argument.
    /// </summary>
    public void RetreatBackward()
    {
        RefreshAttackersList();
        NPCAttackers.TrimExcess();
        NPCAttackers.Clear();
        CurrentAttackers = 0;
        NPC_BehaviourType.cooldown += 0.1f;
        if (NPC_BehaviourType.RetreatPoint == null)
        {
            Vector3 RetreatPoint = new Vector3(0, 0, -NPC_BehaviourType.RetreatPointOffset);
            NPC_BehaviourType.RetreatPoint = Instantiate(NPCManager.Instance.offsetPoint, Self).transform;
            NPC_BehaviourType.RetreatPoint.localPosition = RetreatPoint;
            NPC_BehaviourType.RetreatPoint.parent = null;
            NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);
            NPC_Mover.StartMovement(NPC_BehaviourType.RetreatPoint, false, false, false);
        }
        

        if (NPC_BehaviourType.cooldown >= NPC_BehaviourType.retreatCoolDown)
		{
            NPC_BehaviourType.cooldown = 0f;
            NPC_State.ChangeNPCState(NPCStates.Search);
            NPC_BehaviourType.RetreatPoint.GetComponent<DestroyObject>().DestroyItself();
            NPC_BehaviourType.RetreatPoint = null;
        }
        
    }

    /// <summary>
    /// Sets the tier to StayInAir and restarts the state manager's battle. StopAllCoroutines only
    /// stops coroutines running on NPC_State, so the shooting coroutine on this component keeps
    /// running.
    /// </summary>
    public void ChangeRetreatType()
    {
        NPC_BehaviourType.Tier = AirForceTier.StayInAir;
        NPC_State.StopAllCoroutines();
        NPC_State.StartBattle();
    }
    #endregion

    #region Damageables

    /// <summary>
    /// Standard damage. OnRecieveDamage fires on every hit. A unit already at zero Health is sent
    /// to Dead again. A surviving hit shows pooled blood, a floating number and possibly a ground
    /// splat. A hit equal to or above Health clamps it to 0 and sends the unit to Dead; for
    /// example, 100 damage on 70 Health.
    /// </summary>
    public void ReceiveDamage(float DamageAmount)
    {
        NPC_Events.OnRecieveDamage.Invoke();

        if (Health <= 0)
        {
            NPC_State.ChangeNPCState(NPCStates.Dead);
            return;
        }
        else if(Health - DamageAmount > 0)
        {
			if (NPC_BehaviourType.EffectPoint != null)
			{
				Transform trans = PoolManager.Pools["Projectiles"].Spawn(NPC_BehaviourType.BloodEffect, NPC_BehaviourType.EffectPoint.transform.position, NPC_BehaviourType.BloodEffect.transform.rotation);
				// The pooled blood effect is returned to the Projectiles pool after 0.5 seconds.
				PoolManager.Pools["Projectiles"].Despawn(trans, 0.5f);
			}

            // The floating number appears at this unit's x and z, at the prefab's own height. A
            // hit of 12.5 shows the text -12.5.
            PoolManagePrefab = PoolManager.Pools["Projectiles"].Spawn(DamagePrefab, new Vector3(transform.position.x, DamagePrefab.transform.position.y, transform.position.z), Quaternion.identity);
            PoolManagePrefab.GetComponent<TextMesh>().text = "-" + DamageAmount.ToString();

			Health -= DamageAmount;
			
            if(NPC_Anim.Anim != null)
			{
				// A ground splat is spawned only when the animator is in none of the damage or
				// attack states. It is drawn at random from NPCManager's BloodSplat array and
				// scaled by ScaleNew.
				if (!NPC_Anim.Anim.GetCurrentAnimatorStateInfo(0).IsName(NPC_Anim.DamageState))
				{
					if (!NPC_Anim.Anim.GetCurrentAnimatorStateInfo(0).IsName(NPC_Anim.AttackState))
					{
						if (!NPC_Anim.Anim.GetCurrentAnimatorStateInfo(0).IsName(NPC_Anim.AttackState1))
						{
							Transform trans1 = PoolManager.Pools["Projectiles"].Spawn(NPCManager.Instance.BloodSplat[UnityEngine.Random.Range(0, NPCManager.Instance.BloodSplat.Length)], transform.position, Quaternion.identity);
							trans1.localScale = ScaleNew;
						}
					}
				}
			}				
        }
        else if(Health - DamageAmount <= 0)
        {
            Health = 0;
            NPC_State.ChangeNPCState(NPCStates.Dead);
        }
    }

	IEnumerator ChangeAfterDelay()
	{
		yield return new WaitForSecondsRealtime(0.25f);
		NPC_Mover.StartMovement(TargetAI_T, true, false, false);
		NPC_State.PauseResumeStateMachine(true);
		Destroy(GetComponent<Rigidbody>());
		tmp = true;
	}

	/// <summary>
	/// Damage variant for dragons. It shows no number or ground splat and always plays the damage
	/// animation. Blood needs a BloodEffect, and AirWithStaticFire units also get a hit particle
	/// that is despawned after one second.
	/// </summary>
	public void ReceiveDamageDragon(float DamageAmount)
	{
		NPC_Events.OnRecieveDamage.Invoke();

		if (Health <= 0)
		{
			NPC_State.ChangeNPCState(NPCStates.Dead);
			return;
		}
		else if (Health - DamageAmount > 0)
		{
			if (NPC_BehaviourType.EffectPoint != null)
			{
				if (NPC_BehaviourType.BloodEffect != null)
				{
					Transform trans = PoolManager.Pools["Projectiles"].Spawn(NPC_BehaviourType.BloodEffect, NPC_BehaviourType.EffectPoint.transform.position, NPC_BehaviourType.BloodEffect.transform.rotation);
					PoolManager.Pools["Projectiles"].Despawn(trans, 0.5f);
				}
                if (NPC_BehaviourType.Type == NPCTypes.AirWithStaticFire)
                {
                    Transform trans1 = PoolManager.Pools["Projectiles"].Spawn(NPC_BehaviourType.DragonHitEffectParticle, NPC_BehaviourType.EffectPoint.transform.position, Quaternion.identity);
				    PoolManager.Pools["Projectiles"].Despawn(trans1, 1f);
                }
            }
            Health -= DamageAmount;
            NPC_Anim.UpdateAnimator(NPC_Anim.DamageState);

            
        }
		else if (Health - DamageAmount <= 0)
		{
			Health = 0;
			NPC_State.ChangeNPCState(NPCStates.Dead);
		}
	}

    /// <summary>
    /// Damage variant that shows only the blood effect. Giant-era units also skip the damage
    /// animation, so hits do not interrupt them.
    /// </summary>
    public void ReceiveDamageGiant(float DamageAmount)
    {
        NPC_Events.OnRecieveDamage.Invoke();

        if (Health <= 0)
        {
            NPC_State.ChangeNPCState(NPCStates.Dead);
            return;
        }
        else if (Health - DamageAmount > 0)
        {
            if (NPC_BehaviourType.EffectPoint != null)
            {
                Transform trans = PoolManager.Pools["Projectiles"].Spawn(NPC_BehaviourType.BloodEffect, NPC_BehaviourType.EffectPoint.transform.position, NPC_BehaviourType.BloodEffect.transform.rotation);
                PoolManager.Pools["Projectiles"].Despawn(trans, 0.5f);
            }


            Health -= DamageAmount;

            if(NPC_BehaviourType.Era != NPCEra.Giant)
            NPC_Anim.UpdateAnimator(NPC_Anim.DamageState);
        }
        else if (Health - DamageAmount <= 0)
        {
            Health = 0;
            NPC_State.ChangeNPCState(NPCStates.Dead);
        }
    }



    #endregion


    /// <summary>
    /// Disables every renderer in both lists, which hides the model while its GameObjects and
    /// colliders stay active.
    /// </summary>
    void DeactiveMesh(List<MeshRenderer> mesh_render, List<SkinnedMeshRenderer> skin_meshed)
    {
        for (int i = 0; i < mesh_render.Count; i++)
        {
            mesh_render[i].enabled = false;
        }
        for (int i = 0; i < skin_meshed.Count; i++)
        {
            skin_meshed[i].enabled = false;
        }

    }

    /// <summary>
    /// Unregisters the unit from NPCManager, removes its HUD entry if a HUDCanvas was found, and
    /// destroys the whole GameObject.
    /// </summary>
    public void RemoveNPC()
    {
        NPCManager.Instance.RemoveFromNPCList(Team, this, Self);
        if (HUD)
        {
            HUD.RemovefromList();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Ground death. It tells the current target to drop this attacker and stops the shooting
    /// coroutine. It plays the death effect chosen by DeadType, then unregisters from NPCManager,
    /// ends its battle and passes every component to NPC_State.NPCDead.
    /// </summary>
    public void Dead()
    {
        NPC_Events.OnDead.Invoke();
        if (TargetAI_B)
        {
            TargetAI_B.RemoveAttacker(this);
        }

        if (shootingRoutine != null)
            StopCoroutine(shootingRoutine);


        switch (NPC_BehaviourType.DeadEffect)
        {
            case DeadType.ByAnimation:
                NPC_Anim.UpdateAnimator(NPC_Anim.DeathState);
                gameObject.AddComponent<DeathMovement>();
                break;
            case DeadType.ByRagdoll:
                // Enables the ragdoll and disables the first child Animator, so the animation no
                // longer overrides the physics. A Collider on this object is disabled as well.
                NPC_BehaviourType.RagDoll.enabled = true;
                 GetComponentInChildren<Animator>().enabled = false;
            
                GetComponent<Collider>().enabled = false;
                break;
            case DeadType.ByReplacingObject:
                if(NPC_Anim.Anim != null)
                {
                    NPC_Anim.Anim.gameObject.SetActive(false);
                }

                NPC_BehaviourType.DeadReplacement.gameObject.SetActive(true);
                NPC_BehaviourType.Current.SetActive(false);
                // The detached replacement gets a Rigidbody plus a ConstantForce with a tiny
                // downward force.
                NPC_BehaviourType.DeadReplacement.AddComponent<Rigidbody>();
                NPC_BehaviourType.DeadReplacement.gameObject.AddComponent<ConstantForce>();
                NPC_BehaviourType.DeadReplacement.GetComponent<ConstantForce>().force = new Vector3(0, -0.00000001f, 0);
                NPC_BehaviourType.DeadReplacement.transform.parent = null;

                break;
            case DeadType.ByThrowingChild:
                NPC_BehaviourType.ChildThrowing.transform.SetParent(null);
                NPC_BehaviourType.ChildThrowing.AddComponent<Rigidbody>();
                NPC_BehaviourType.ChildThrowing.AddComponent<BoxCollider>();
                // AddForce works in world space, so the child gets a (0,5,-5) impulse, up and
                // toward negative z, plus a (5,0,5) torque impulse.
                NPC_BehaviourType.ChildThrowing.GetComponent<Rigidbody>().AddForce(new Vector3(0f, 1f, -1f) * 5f, ForceMode.Impulse);
                NPC_BehaviourType.ChildThrowing.GetComponent<Rigidbody>().AddTorque(new Vector3(1f, 0f, 1f) * 5f, ForceMode.Impulse);
                NPC_BehaviourType.ChildThrowing.gameObject.AddComponent<ConstantForce>();
                NPC_BehaviourType.ChildThrowing.GetComponent<ConstantForce>().force = new Vector3(0, -0.00000001f, 0);
                NPC_BehaviourType.ChildThrowing.AddComponent<AirModelDown>();
                break;
            case DeadType.ByAnimationAndReplacingChild:
                if (NPC_Anim.Anim != null)
                {
                    NPC_Anim.Anim.gameObject.SetActive(false);
                }
                // Disabling the box collider takes the dead unit out of collisions while the
                // replacement plays its DeathMovement.
                GetComponent<BoxCollider>().enabled = false;

                NPC_BehaviourType.DeadReplacement.gameObject.SetActive(true);
                NPC_BehaviourType.DeadReplacement.AddComponent<DeathMovement>();
                NPC_BehaviourType.Current.SetActive(false);

                break;

    }
        if (NPC_BehaviourType.Particle != null)
        {
            PoolManager.Pools["Projectiles"].Spawn(NPC_BehaviourType.Particle, transform.position, Quaternion.identity);
        }
        NPCManager.Instance.RemoveFromNPCList(Team, this, Self);
        NPCManager.Instance.EndBattle(this);
        NPC_Mover.MoverDead();
        NPC_State.NPCDead(NPC_State, this, NPC_Mover, NPC_Anim, NPC_Weapon, NPC_BehaviourType, NPC_Events);
    }

    /// <summary>
    /// Air death. It always uses the child-throwing effect, adding torque only when
    /// ApplyTorqueOnDead is set. It then unregisters and hands off to
    /// NPC_State.NPCDeadAirPlaneDragon.
    /// </summary>
    public void DeadAir()
    {
        NPC_Events.OnDead.Invoke();
        if (TargetAI_B)
        {
            TargetAI_B.RemoveAttacker(this);
        }

        NPC_BehaviourType.ChildThrowing.transform.SetParent(null);
        NPC_BehaviourType.ChildThrowing.AddComponent<Rigidbody>();
        NPC_BehaviourType.ChildThrowing.GetComponent<Rigidbody>().AddForce(new Vector3(0f, 1f, -1f) * 5f, ForceMode.Impulse);
        if (NPC_BehaviourType.ApplyTorqueOnDead)
        {
            NPC_BehaviourType.ChildThrowing.GetComponent<Rigidbody>().AddTorque(new Vector3(1f, 0f, 1f) * 5f, ForceMode.Impulse);
        }

        if (NPC_BehaviourType.Particle != null)
        {
            PoolManager.Pools["Projectiles"].Spawn(NPC_BehaviourType.Particle, transform.position, Quaternion.identity);
        }
        NPCManager.Instance.RemoveFromNPCList(Team, this, Self);
        NPCManager.Instance.EndBattle(this);
        NPC_Mover.MoverDead();
        NPC_State.NPCDeadAirPlaneDragon(NPC_State, this, NPC_Mover, NPC_Anim, NPC_Weapon, NPC_BehaviourType, NPC_Events);
    }

    void ChangeMaterial(List<MeshRenderer> mesh_render, List<SkinnedMeshRenderer> skin_meshed, int num)
    {

    }

    void ChangeMaterial(List<MeshRenderer> mesh_render, List<SkinnedMeshRenderer> skin_meshed)
    {

    }


    /// <summary>
    /// Yaw-only turn toward any target at the given speed, using the same LerpAngle step as
    /// LookAtTarget but with no return value.
    /// </summary>
    public void LookAtCustom(float LookSpeed, Transform target)
    {
        var lookRot = Quaternion.LookRotation(target.position - Self.position);

        var yDegree = Mathf.LerpAngle(Self.rotation.eulerAngles.y, lookRot.eulerAngles.y, Time.deltaTime * LookSpeed);
        Self.rotation = Quaternion.Euler(new Vector3(Self.rotation.eulerAngles.x, yDegree, Self.rotation.eulerAngles.z));
    }

   
    /// <summary>
    /// Records an attacker and raises CurrentAttackers. There is no duplicate check, so assigning
    /// the same attacker twice adds two entries and counts 2.
    /// </summary>
    public void AssignAttacker(Transform Attacker_Transform, NPCBehaviour Attacker_Behaviour)
    {
        NPCAttackers.Add(new NPCs(Attacker_Behaviour, Attacker_Transform));
        CurrentAttackers += 1;
    }

    /// <summary>
    /// Removes the entries whose AI equals the given unit. It lowers CurrentAttackers directly for
    /// each one, without the zero floor DecreaseAttacker applies.
    /// </summary>
    public void RemoveAttacker(NPCBehaviour Attacker)
    {
        for (int i = 0; i < NPCAttackers.Count; i++)
        {
            if (NPCAttackers[i].AI.Equals(Attacker))
            {
                NPCAttackers.RemoveAt(i);
                CurrentAttackers -= 1;
            }
            
        }
    }

    /// <summary>
    /// Public entry to RefreshAttackersList, so callers should expect both targets to be nulled as
    /// well.
    /// </summary>
    public void ClearAttackerList()
    {
        RefreshAttackersList();
    }

    /// <summary>
    /// Runs until stopped, firing the sequential projectile weapon whenever TargetAI_T is set. It
    /// then waits a random time between MinDelay and MaxDelay in scaled seconds, about 1.05 s on
    /// average with the defaults. With DontShoot set, it yields once and ends.
    /// </summary>
    IEnumerator StartShooting()
    {
        if (DontShoot)
        {
            yield return null;
        }
        else
        {
            while (true)
            {
                if (TargetAI_T != null)
                {
                    NPC_Weapon.FireProjectileWeaponSequencial();
                }


                float rand = Random.Range(MinDelay, MaxDelay);
                yield return new WaitForSeconds(rand);
            }
        }
    }
    
}
