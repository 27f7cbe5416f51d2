/*
 * Moves an NPC with a NavMeshAgent, switching between the agent and a NavMeshObstacle so that a
 * moving NPC paths and a stopped NPC stands as an obstacle. Init must run first to cache
 * components. StartMovement then stores a target and enables the agent. After that, FixedUpdateMe
 * must be called from elsewhere on each step, and it re-paths toward the target while movement is
 * on. StopMovement and MoverDead hand control back to the obstacle.
 */
using UnityEngine;
using UnityEngine.AI;
public class NPCMovement : MonoBehaviour {
    [Header("Movement Attributes")]
    public float MoveSpeed = 100f;
    public float RotateSpeed = 360f;
    public bool CanDebug;
    private bool canRotate;
    private bool moveUp;
    private bool moveDown;
    private NavMeshAgent nav;
    private NavMeshObstacle obstacle;
    private Transform target;


    public Rigidbody rb;
    private NPCBehaviour behaviour;
    private bool CanMove;
    private NavMeshPath Path;
    float time=2f;




    public void Init()
    {
        nav = GetComponent<NavMeshAgent>();
        behaviour = GetComponent<NPCBehaviour>();
        obstacle = GetComponent<NavMeshObstacle>();
        rb = GetComponent<Rigidbody>();
        // Unity does not let an agent and an obstacle on the same object both be active, so only
        // one is enabled at a time.
        obstacle.enabled = false;
        Path = new NavMeshPath();
    }


    public void StartMovement(Transform Target, bool rotation, bool Up, bool Down)
    {
        // A null target is ignored, and the previous target and flags are kept.
        if (Target != null)
        {
            target = Target;
            canRotate = rotation;
            moveUp = Up;
            moveDown = Down;
            CanMove = true;
            obstacle.enabled = false;
            nav.enabled = true;
        }
    }

    public void FixedUpdateMe()
    {
        if (CanMove && target != null)
        {

            nav.speed = MoveSpeed;


            // With a complete path and a target more than 1 unit away, a full path is computed and
            // applied only if CalculatePath succeeds; near the target, or with an incomplete path,
            // SetDestination lets the agent plan for itself.
            if (nav.path.status == NavMeshPathStatus.PathComplete || nav.path.status == NavMeshPathStatus.PathComplete)
            {
                if (behaviour.distanceToTarget > 1f)
                {
                    if (nav.CalculatePath(target.position, Path))
                    {
                        nav.SetPath(Path);
                    }
                }
                else
                {
                    nav.SetDestination(target.position);
                }
            }
            else
            {
                nav.SetDestination(target.position);
            }

            if(CanDebug)
                print(nav.path.status+"  "+GetInstanceID());


        }

    }



    public void StopMovement()
    {
        CanMove = false;
        obstacle.enabled = true;
        nav.enabled = false;
    }

    /// <summary>
    /// Unlike StopMovement, this leaves CanMove unchanged.
    /// </summary>
    public void MoverDead()
    {
        obstacle.enabled = true;
        nav.enabled = false;
    }
}
