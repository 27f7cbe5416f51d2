// Stand-in for PathologicalGames PoolManager (object pool): PoolManager.Pools and the SpawnPool component.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        // Pools by poolName; each SpawnPool puts itself here in Awake.
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();
        readonly List<Transform> despawned = new List<Transform>();

        void Awake() { PoolManager.Pools[poolName] = this; }

        void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(poolName, out var p) && ReferenceEquals(p, this)) PoolManager.Pools.Remove(poolName);
        }

        // Reuses a despawned instance of prefab, else makes one; poses it under the pool, activates it, broadcasts OnSpawned.
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            despawned.RemoveAll(d => d == null);
            Transform t = despawned.Find(d => prefabOf[d] == prefab);
            if (t != null) despawned.Remove(t);
            else { t = Object.Instantiate(prefab, pos, rot).transform; prefabOf[t] = prefab; }
            t.parent = transform;
            t.position = pos;
            t.rotation = rot;
            t.gameObject.SetActive(true);
            t.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            return t;
        }

        // Deactivates the instance and keeps it for reuse.
        public void Despawn(Transform t)
        {
            t.gameObject.SetActive(false);
            if (prefabOf.ContainsKey(t) && !despawned.Contains(t)) despawned.Add(t);
        }

        public void Despawn(Transform t, Transform parent)
        {
            t.parent = parent;
            Despawn(t);
        }

        // Despawns after seconds of game time, unless the instance was deactivated meanwhile.
        public void Despawn(Transform t, float seconds) { StartCoroutine(DespawnLater(t, seconds)); }

        IEnumerator DespawnLater(Transform t, float seconds)
        {
            GameObject go = t.gameObject;
            while (seconds > 0f)
            {
                yield return null;
                if (go == null || !go.activeInHierarchy) yield break;
                seconds -= Time.deltaTime;
            }
            Despawn(t);
        }
    }
}
