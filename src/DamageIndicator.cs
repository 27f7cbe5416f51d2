/*
 * Animates a pooled damage number. On each spawn it resets to opaque red and rises to local y 7
 * over 1.5 s. A 1 s fade starts once 60% of the rise has passed. When the rise completes, it
 * despawns back under the PoolManager object.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class DamageIndicator : MonoBehaviour
{
    MeshRenderer tMesh;
    bool faderStarted;
    Vector3 StartPOS;
    Transform Pool;
    private void Awake()
    {
        tMesh = GetComponent<MeshRenderer>();
        StartPOS = transform.localPosition;
        Pool = GameObject.Find("PoolManager").transform;
    }

    void OnSpawned()
    {
        // Clearing the flag lets the fade trigger once per spawn, not once per lifetime.
        faderStarted = false;
        tMesh.material.color = new Color(1f, 0f, 0f, 1f);
        var mySequence = DOTween.Sequence();

        mySequence.Append(transform.DOLocalMoveY(7f, 1.5f)).OnUpdate(() => {
            if (mySequence.ElapsedPercentage() >= 0.6f && !faderStarted)
            {
                tMesh.material.DOFade(0, 1f);
                faderStarted = true;
            }
                
        }).OnComplete(()=> {
            PoolManager.Pools["Projectiles"].Despawn(transform , Pool);       
        });
    }
}
