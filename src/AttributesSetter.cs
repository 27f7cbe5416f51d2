using UnityEngine;

/// <summary>
/// A unit's stats for its character and upgrade. The spawner fills att and calls
/// OverwriteAttributes; a level's enemy only gets its ids and reads its stats from GameMeta.
/// </summary>
public class AttributesSetter : MonoBehaviour
{
    [System.Serializable]
    public class Attributes
    {
        public float Health;
        public float AttackRange;
        public float AttackDelay;
        public float Damage;
        public float MoveTorque;
    }

    public bool AlreadyPlaced;
    public NPCTeams Team;
    public int characterID;
    public int upgradeID;
    public Attributes att = new Attributes();

    /// <summary>
    /// Runs before NPCStateManager.Start on the same object, so a level's enemy has its team and
    /// stats before it registers with NPCManager.
    /// </summary>
    void Start()
    {
        if (AlreadyPlaced)
        {
            CharacterAttributes meta = GameMeta.GetCharacterMeta(characterID, upgradeID).CharacterAttributes;
            att.Health = meta.Health;
            att.AttackRange = meta.AttackRange;
            att.AttackDelay = meta.AttackDelay;
            att.Damage = meta.Damage;
            att.MoveTorque = meta.Speed;
            OverwriteAttributes();
        }
    }

    public void OverwriteAttributes()
    {
        NPCBehaviour behaviour = GetComponent<NPCBehaviour>();
        behaviour.Team = Team;
        behaviour.CharacterId = characterID;
        behaviour.UpgradeId = upgradeID;
        behaviour.Health = att.Health;
        behaviour.Damage = att.Damage;
        behaviour.AttackRange = att.AttackRange;
        behaviour.AttackDelay = att.AttackDelay;
        GetComponent<NPCMovement>().MoveSpeed = att.MoveTorque;
    }
}
