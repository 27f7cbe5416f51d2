using PathologicalGames;
using UnityEngine;

/// <summary>
/// A pooled bullet or bomb. NPCWeapon fills it and pushes its Rigidbody; it hurts a unit on the
/// layer LayerIndex only, then goes back to the pool.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class NPCProjectileBullet : MonoBehaviour
{
    public string CollisionMask;
    public int LayerMaskVal;
    public int LayerIndex;
    public GameObject targetObject;
    public Collider targetCollider;
    public float BulletDamage;

    /// <summary>
    /// A reused bullet keeps the velocity it had when it went back; it starts still, so that
    /// NPCWeapon's push alone sets its flight.
    /// </summary>
    void OnSpawned()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    void OnCollisionEnter(Collision Col)
    {
        Hit(Col.gameObject);
    }

    void OnTriggerEnter(Collider Other)
    {
        Hit(Other.gameObject);
    }

    void Hit(GameObject Other)
    {
        if (Other.layer != LayerIndex)
        {
            return;
        }
        NPCBehaviour unit = Other.GetComponentInParent<NPCBehaviour>();
        if (unit != null)
        {
            NPCBehaviourType type = unit.GetBehaviouType();
            if (type.Era == NPCEra.Giant)
            {
                unit.ReceiveDamageGiant(BulletDamage);
            }
            else if (type.Type == NPCTypes.AirWithStaticFire)
            {
                unit.ReceiveDamageDragon(BulletDamage);
            }
            else
            {
                unit.ReceiveDamage(BulletDamage);
            }
        }
        PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Despawn(transform);
    }
}
