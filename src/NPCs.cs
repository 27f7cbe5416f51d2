using UnityEngine;

/// <summary>
/// A unit's behaviour paired with its transform, as the manager's lists and attacker lists keep them.
/// </summary>
[System.Serializable]
public class NPCs
{
    public NPCBehaviour AI;
    public Transform AITransform;

    public NPCs(NPCBehaviour AI, Transform AITransform)
    {
        this.AI = AI;
        this.AITransform = AITransform;
    }
}
