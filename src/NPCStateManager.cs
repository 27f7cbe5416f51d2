/*
 * Runs each NPC's finite state machine. Start caches the NPCBehaviour, sets the physics layer from
 * the team and initializes the behaviour, but nothing runs yet. Ticking begins when StartBattle
 * chooses an opening state from the NPCBehaviourType's Type, Era and Tier and sets isStarted. From
 * then on, every frame Update picks one FSM method for the NPC's type, and that method calls the
 * NPCBehaviour method for the current State. State changes come in through ChangeNPCState. NPCDead
 * and NPCDeadAirPlaneDragon stop the ticking and destroy the NPC's components, some of them after
 * a delay.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class NPCStateManager : MonoBehaviour
{
    [Header("States")]
    public NPCStates State;
    /// <summary>
    /// Set to false by both death methods.
    /// </summary>
    public bool IsAlive = true;
    public float UpdateDelay;

    /// <summary>
    /// Built once from UpdateDelay in InitializeNPC, so later changes to UpdateDelay do not reach
    /// it.
    /// </summary>
    private WaitForSeconds NPCUpdateDelay;

    private NPCBehaviour NPC_Main;
    /// <summary>
    /// Gates Update. StartNPC sets it, both death methods clear it, and PauseResumeStateMachine
    /// sets it directly.
    /// </summary>
    private bool isStarted;



    private void Start()
    {
        InitializeNPC();
    }

    private void InitializeNPC()
    {


        // NPCBehaviour must be on this same GameObject, because every later step dereferences
        // NPC_Main.
        NPC_Main = GetComponent<NPCBehaviour>();
        NPCUpdateDelay = new WaitForSeconds(UpdateDelay);

        NPCAttributes();

        NPC_Main.InitializeNPCBehaviour();
    }

    private void NPCAttributes()
    {
        // Chooses one of two layers, depending on whether NPCManager counts this NPC's team as the
        // player's.
        if(NPCManager.Instance.IsPlayerNPC(NPC_Main.Team))
        {
            gameObject.layer=10;
        }
        else
        {
            gameObject.layer = 11;
        }
    }

    /// <summary>
    /// Must come after Start, since StartNPC reads NPC_Main, which InitializeNPC caches. The box
    /// collider is disabled only if one is assigned.
    /// </summary>
    public void StartBattle()
    {
        StartNPC();
        if (NPC_Main.boxCol != null)
        {
            NPC_Main.boxCol.enabled = false;
        }
    }

    private void StartNPC()
    {
        // Melee, Ranged, Cars, Ships and Cavalry open in Idle. AirWithStaticFire always opens in
        // FlyUp.
        switch (NPC_Main.GetBehaviouType().Type)
        {
            case NPCTypes.Melee:
                State = NPCStates.Idle;
                if (NPC_Main.GetBehaviouType().Era == NPCEra.Giant)
                {
                    // Only melee NPCs of the Giant era get their animator speed changed here, for
                    // example to the default 2.
                    NPC_Main.GetAnimator().ChangeSpeed(NPC_Main.GetBehaviouType().GiantAnimationSpeed);
                }
                isStarted = true;
                break;
            case NPCTypes.Ranged:
                State = NPCStates.Idle;
                isStarted = true;
                break;
            case NPCTypes.AirWithContinueFire:
                // An AirWithContinueFire NPC already marked InAir keeps whatever State it had,
                // such as the Inspector value, instead of FlyUp.
                if (!NPC_Main.GetBehaviouType().InAir)
                {
                    State = NPCStates.FlyUp;
                }
                // Only the two listed tiers set isStarted. A Tier value matching neither case
                // leaves Update idle for this NPC.
                switch (NPC_Main.GetBehaviouType().Tier)
                {
                    case AirForceTier.PatrolingAttack:
                        isStarted = true;
                        break;
                    case AirForceTier.StayInAir:
                        isStarted = true;
                        break;
                }

                break;
            case NPCTypes.AirWithStaticFire:
                State = NPCStates.FlyUp;
                isStarted = true;
                break;
            case NPCTypes.Cars:
                State = NPCStates.Idle;
                isStarted = true;
                break;
            case NPCTypes.Ships:
                // Rebuilt on each call from every active PlaneParking on this object or its
                // children. An entry is null when a point has no plane, and CheckShip skips those.
                NPC_Main.PlaneStoppingPoint = new List<NPCBehaviour>();
                List<PlaneParking> listPlane = new List<PlaneParking>();
                GetComponentsInChildren<PlaneParking>(listPlane);
                for (int i = 0; i < listPlane.Count; i++)
                {
                    NPC_Main.PlaneStoppingPoint.Add(listPlane[i].PlaneToParkBehaviour);
                }
                State = NPCStates.Idle;
                isStarted = true;
                break;
            case NPCTypes.Cavalry:
                State = NPCStates.Idle;
                isStarted = true;
                break;
        }
    }

    /// <summary>
    /// Ships reuse the ranged FSM. The two AirWithContinueFire tiers share most states but differ
    /// in Retreat and FlyDown.
    /// </summary>
    private void Update()
    {
        if (isStarted)
        {
            switch (NPC_Main.GetBehaviouType().Type)
            {
                case NPCTypes.Melee:
                    FSMMelee();
                    break;
                case NPCTypes.Ranged:
                    FSMRanged();
                    break;
                case NPCTypes.AirWithContinueFire:
                    switch (NPC_Main.GetBehaviouType().Tier)
                    {
                        case AirForceTier.PatrolingAttack:
                            FSMAirFlyAndDown();
                            break;
                        case AirForceTier.StayInAir:
                            FSMAir();
                            break;
                    }
                    break;
                case NPCTypes.AirWithStaticFire:
                    FSMAirWithStaticFire();
                    break;
                case NPCTypes.Cars:
                    FSMCars();
                    break;
                case NPCTypes.Ships:
                    FSMRanged();
                    break;
                case NPCTypes.Cavalry:
                    FSMCavalry();
                    break;
            }

        }
    }



    /// <summary>
    /// A State with no case here, such as Retreat or FlyUp, makes the frame do nothing.
    /// </summary>
    private void FSMMelee()
    {
        switch (State)
        {
            case NPCStates.Idle:
                NPC_Main.Idle();
                break;

            case NPCStates.Search:
                NPC_Main.Search();
                break;

            case NPCStates.Chase:
                NPC_Main.Chase();
                break;

            case NPCStates.Strafe:
                NPC_Main.Strafe();
                break;

            case NPCStates.Attack:
                NPC_Main.Attack();
                break;

            case NPCStates.Dead:
                NPC_Main.Dead();
                break;
        }
    }

    /// <summary>
    /// The same as melee except that Attack calls AttackRanged; Ships use it as well.
    /// </summary>
    private void FSMRanged()
    {
        switch (State)
        {
            case NPCStates.Idle:
                NPC_Main.Idle();
                break;

            case NPCStates.Search:
                NPC_Main.Search();
                break;

            case NPCStates.Chase:
                NPC_Main.Chase();
                break;

            case NPCStates.Strafe:
                NPC_Main.Strafe();
                break;

            case NPCStates.Attack:
                NPC_Main.AttackRanged();
                break;

            case NPCStates.Dead:
                NPC_Main.Dead();
                break;
        }
    }

    /// <summary>
    /// The air variant handles FlyUp, uses the air versions of search, chase, attack and death, and
    /// sends Retreat to RetreatForward. FlyDown has no case here.
    /// </summary>
    private void FSMAir()
    {
        switch (State)
        {
            case NPCStates.FlyUp:
                NPC_Main.Fly();
                break;

            case NPCStates.Idle:
                NPC_Main.Idle();
                break;

            case NPCStates.Search:
                NPC_Main.SearchAir();
                break;

            case NPCStates.Chase:
                NPC_Main.ChaseAir();
                break;

            case NPCStates.Strafe:
                NPC_Main.Strafe();
                break;

            case NPCStates.Attack:
                NPC_Main.AttackAir();
                break;

            case NPCStates.Dead:
                NPC_Main.DeadAir();
                break;

            case NPCStates.Retreat:
                NPC_Main.RetreatForward();
                break;
        }
    }
    /// <summary>
    /// Has no Strafe case. Chase, attack and retreat use the cavalry-specific methods.
    /// </summary>
    private void FSMCavalry()
    {
        switch (State)
        {


            case NPCStates.Idle:
                NPC_Main.Idle();
                break;

            case NPCStates.Search:
                NPC_Main.Search();
                break;

            case NPCStates.Chase:
                NPC_Main.ChaseCavalry();
                break;

            case NPCStates.Attack:
                NPC_Main.AttackCavalry();
                break;

            case NPCStates.Dead:
                NPC_Main.Dead();
                break;

            case NPCStates.Retreat:
                NPC_Main.RetreatForwardCavalry();
                break;
        }
    }

    /// <summary>
    /// Differs from FSMAir only in handling FlyDown and in sending Retreat to
    /// RetreatForwardGoesDown.
    /// </summary>
    private void FSMAirFlyAndDown()
    {
        switch (State)
        {
            case NPCStates.FlyUp:
                NPC_Main.Fly();
                break;

            case NPCStates.Idle:
                NPC_Main.Idle();
                break;

            case NPCStates.Search:
                NPC_Main.SearchAir();
                break;

            case NPCStates.Chase:
                NPC_Main.ChaseAir();
                break;

            case NPCStates.Strafe:
                NPC_Main.Strafe();
                break;

            case NPCStates.Attack:
                NPC_Main.AttackAir();
                break;

            case NPCStates.Dead:
                NPC_Main.DeadAir();
                break;

            case NPCStates.Retreat:
                NPC_Main.RetreatForwardGoesDown();
                break;

            case NPCStates.FlyDown:
                NPC_Main.FlyDown();
                break;
        }
    }

    /// <summary>
    /// Searches and chases with the ground methods and attacks with AttackRanged, but dies through
    /// DeadAir. Retreat has no case.
    /// </summary>
    private void FSMAirWithStaticFire()
    {
        switch (State)
        {
            case NPCStates.FlyUp:
                NPC_Main.Fly();
                break;

            case NPCStates.Idle:
                NPC_Main.Idle();
                break;

            case NPCStates.Search:
                NPC_Main.Search();
                break;

            case NPCStates.Chase:
                NPC_Main.Chase();
                break;

            case NPCStates.Strafe:
                NPC_Main.Strafe();
                break;

            case NPCStates.Attack:
                NPC_Main.AttackRanged();
                break;

            case NPCStates.Dead:
                NPC_Main.DeadAir();
                break;
        }
    }

    /// <summary>
    /// Has no Strafe case. Retreat calls RetreatBackward.
    /// </summary>
    private void FSMCars()
    {
        switch (State)
        {
            case NPCStates.Idle:
                NPC_Main.Idle();
                break;

            case NPCStates.Search:
                NPC_Main.Search();
                break;

            case NPCStates.Chase:
                NPC_Main.ChaseCars();
                break;

            case NPCStates.Attack:
                NPC_Main.AttackCars();
                break;

            case NPCStates.Dead:
                NPC_Main.Dead();
                break;

            case NPCStates.Retreat:
                NPC_Main.RetreatBackward();
                break;
        }
    }


    /// <summary>
    /// Setting the current state again does nothing, so no extra work comes from repeated calls.
    /// </summary>
    public void ChangeNPCState(NPCStates CurrentState)
    {
        if (!State.Equals(CurrentState))
        {
            State = CurrentState;
        }
    }


    /// <summary>
    /// Components passed to Destroy without a delay are removed at the end of this frame. The
    /// animator goes after 5 s, and the type data, this manager and the box collider after 2 s.
    /// </summary>
    public void NPCDead(NPCStateManager StateManager, NPCBehaviour Behaviour, NPCMovement Mover, NPCAnimator Anim, NPCWeapon Weapon, NPCBehaviourType behaviourType, NPCEvents npcevent)
    {
        IsAlive = false;
        // Runs while NPC_Main and its PlaneStoppingPoint list can still be reached.
        CheckShip();
        Destroy(Behaviour);
        Destroy(Mover);
        Destroy(Anim, 5f);
        Destroy(Weapon);
        Destroy(behaviourType, 2f);
        Destroy(npcevent);
        // Update stops dispatching from the next frame, even though this manager lives for 2 more
        // seconds.
        isStarted = false;
        Destroy(StateManager, 2f);

        // Behaviour can still be used here because Object.Destroy only takes effect after the
        // current Update loop.
        Destroy(Behaviour.GetComponent<NavMeshAgent>());
        Destroy(Behaviour.GetComponent<NavMeshObstacle>());
        Destroy(GetComponent<BoxCollider>(), 2f);
        // The GameObject is kept and only renamed, and the suffix is added on every call.
        gameObject.name = gameObject.name + "(DEAD)";
    }

    /// <summary>
    /// The air and dragon variant runs no ship check and removes the animator after 2 s instead of
    /// 5. It removes the CapsuleCollider at once and leaves the nav components and the box collider
    /// in place.
    /// </summary>
    public void NPCDeadAirPlaneDragon(NPCStateManager StateManager, NPCBehaviour Behaviour, NPCMovement Mover, NPCAnimator Anim, NPCWeapon Weapon, NPCBehaviourType behaviourType, NPCEvents npcevent)
    {
        IsAlive = false;
        Destroy(Behaviour);
        Destroy(Mover);
        Destroy(Anim, 2f);
        Destroy(Weapon);
        Destroy(behaviourType, 2f);
        Destroy(npcevent);
        // Stops only coroutines started on this NPCStateManager.
        StopAllCoroutines();
        // As in NPCDead, the FSM stops ticking, so the death runs once.
        isStarted = false;
        Destroy(StateManager, 2f);

        Destroy(GetComponent<CapsuleCollider>());
        gameObject.name = gameObject.name + "(DEAD)";
    }


    /// <summary>
    /// Every parked plane is told to change its retreat type; a parking point with no plane, or
    /// whose plane is destroyed, is passed over.
    /// </summary>
    private void CheckShip()
    {
        // For ships, PlaneStoppingPoint is filled by StartNPC.
        if (NPC_Main.GetBehaviouType().Type == NPCTypes.Ships)
        {
            for (int i = 0; i < NPC_Main.PlaneStoppingPoint.Count; i++)
            {
                if (NPC_Main.PlaneStoppingPoint[i] != null)
                {
                    NPC_Main.PlaneStoppingPoint[i].ChangeRetreatType();
                }
            }
        }
    }

    /// <summary>
    /// Pausing leaves State as is, so resuming continues from the same state. Passing true also
    /// starts ticking for an NPC that StartBattle never started.
    /// </summary>
    public void PauseResumeStateMachine(bool val)
    {
        isStarted = val;
    }
}
