using System.Collections;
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
    public float LifeTime = 3f;

    Rigidbody body;

    void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// A reused bullet starts still; one that hits nothing goes back after LifeTime seconds.
    /// </summary>
    void OnSpawned()
    {
        body.velocity = Vector3.zero;
        StopAllCoroutines();
        StartCoroutine(ReturnAfterLifeTime());
    }

    IEnumerator ReturnAfterLifeTime()
    {
        yield return new WaitForSeconds(LifeTime);
        ReturnToPool();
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
        ReturnToPool();
    }

    void ReturnToPool()
    {
        StopAllCoroutines();
        PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Despawn(transform);
    }
}
