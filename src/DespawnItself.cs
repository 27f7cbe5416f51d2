/*
 * Each time it is taken from the Projectiles pool, it schedules its own return 2.5 seconds later.
 */
using UnityEngine;
using PathologicalGames;

public class DespawnItself : MonoBehaviour
{
    
    void OnSpawned()
    {
        PoolManager.Pools["Projectiles"].Despawn(this.gameObject.transform, 2.5f);
    }
}
