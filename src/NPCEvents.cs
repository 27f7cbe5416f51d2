/*
 * Holds four UnityEvents, wired in the Inspector, for an NPC starting to search, starting to
 * attack, taking damage and dying.
 */
using UnityEngine;

public class NPCEvents : MonoBehaviour {
    [Header("Events")]
    public UnityEngine.Events.UnityEvent OnStartSearching;
    public UnityEngine.Events.UnityEvent OnStartAttacking;
    public UnityEngine.Events.UnityEvent OnRecieveDamage;
    public UnityEngine.Events.UnityEvent OnDead;

}
