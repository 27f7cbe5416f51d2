/*
 * Parks a plane that enters this trigger. It idles the plane's animator, then switches its state
 * to FlyUp after DelayBetweenNextFly seconds. Start caches the components and the wait, so it must
 * run before any trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlaneParking : MonoBehaviour
{
    public Transform PlaneToPark;
    public NPCBehaviour PlaneToParkBehaviour;
    public float DelayBetweenNextFly = 2f;
    private NPCAnimator NPCAnim;
    private NPCStateManager NPCState;
    private WaitForSeconds Wait;

    private void Start()
    {
        Wait = new WaitForSeconds(DelayBetweenNextFly);
        NPCAnim = PlaneToParkBehaviour.GetComponent<NPCAnimator>();
        NPCState = PlaneToParkBehaviour.GetComponent<NPCStateManager>();
    }

    private void OnTriggerEnter(Collider Other)
    {
        // Matches by name only, and each entry starts its own delayed takeoff.
        if (Other.name == PlaneToPark.name)
        {
            NPCAnim.UpdateAnimator(NPCAnim.IdleState);
            StartCoroutine(AgainMovePlane());
        }
    }

    private IEnumerator AgainMovePlane()
    {        
        yield return Wait;
        NPCState.ChangeNPCState(NPCStates.FlyUp);
    }
}
