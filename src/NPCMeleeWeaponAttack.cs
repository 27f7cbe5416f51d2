using UnityEngine;

/// <summary>
/// Marks a unit's melee weapon; NPCWeapon looks it up in the unit's children.
/// </summary>
public class NPCMeleeWeaponAttack : MonoBehaviour
{
}
