/*
 * Collects every child collider, rigidbody and character joint once in Awake, turns projection on
 * for the joints and holds the bodies kinematic. Each OnEnable then hands the bodies to physics,
 * switches the colliders and the ConstantForce on, and starts two timers. One timer switches the
 * force off and the other switches the colliders off, so the two delays decide how long the body
 * is pushed and how long it collides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyRagdoll : MonoBehaviour
{
    public float DestroyTime = 1;
    public float DestroyTimeForForce = 0.5f;
    public ConstantForce force;
    List<Collider> coll;
    List<Rigidbody> body;
    List<CharacterJoint> Joint;
    private void Awake()
    {
        coll= new List<Collider>();
        GetComponentsInChildren(coll);
        body = new List<Rigidbody>();
        GetComponentsInChildren(body);
        Joint = new List<CharacterJoint>();
        GetComponentsInChildren(Joint);
        // Awake runs before the first OnEnable, so the lists are filled before OnEnable walks
        // them. When the object starts active, the kinematic state set here is undone at once by
        // OnEnable.
        ProjectionActive();
        MakeIsKinematic(true);
    }
    void OnEnable()
    {
        MakeIsKinematic(false);
        for (int i = 0; i < coll.Count; i++)
        {
            coll[i].enabled = true;
        }
        force.enabled = true;
        // Both delays are the field values times ten. With the defaults, the colliders switch off
        // after 10 seconds and the force after 5.
        StartCoroutine(RemoveForce(DestroyTime*10));
        StartCoroutine(RemoveForceOnObject(DestroyTimeForForce*10));
    }
    IEnumerator RemoveForceOnObject(float time)
    {
        yield return new WaitForSeconds(time);
        // The force is only disabled, so a later OnEnable can push the ragdoll again.
        force.enabled = false;
    }
    IEnumerator RemoveForce(float time)
    {
        yield return new WaitForSeconds(time);
        // Only the colliders are switched off here, and the rigidbodies stay non-kinematic.
        for (int i = 0; i < coll.Count; i++)
        {
            coll[i].enabled = false;
        }
    }
    public void MakeIsKinematic(bool value)
    {
        foreach (var item in body)
        {
            item.isKinematic = value;
        }
    }
    void ProjectionActive()
    {
        foreach (var item in Joint)
        {
            item.enableProjection = true;
        }
    }
}
