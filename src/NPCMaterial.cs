/*
 * On Start, caches the NPCBehaviour on this object or a parent and looks up this object's
 * SkinnedMeshRenderer.
 */
using UnityEngine;


public class NPCMaterial : MonoBehaviour
{
    private NPCBehaviour NPC_Main;



    private void Start()
    {
        Init();
    }

    public void Init()
    {
        NPC_Main = GetComponentInParent<NPCBehaviour>();
        SkinnedMeshRenderer renderer = GetComponent<SkinnedMeshRenderer>();
    }
}
