/*
 * Holds the per-NPC settings that other components read. Type, Era and Tier choose which state
 * machine NPCStateManager runs and which state it starts in, and GiantAnimationSpeed sets the
 * animator speed when a Giant-era melee NPC starts.
 */
using UnityEngine;

public class NPCBehaviourType : MonoBehaviour 
{
	public NPCTypes Type;
	public NPCEra Era;
	public AirForceTier Tier;


	public float RetreatPointOffset = 20f;
	public float retreatCoolDown = 5f;
	[Header("Retreat Controls")]
	public float cooldown;


	[Header("Air Controls")]
	public Transform RetreatPoint;
	public float rotatespeed;
	public float AttackRotateSpeed;
	public Transform LandingPoint;
	public float moveUpTime = 2f;
	public float moveDowntime = 2f;
	/// <summary>
	/// When true, an AirWithContinueFire NPC is not put into FlyUp at battle start and keeps its
	/// existing State.
	/// </summary>
	public bool InAir;

	[Header("Hit Effects")]
	public GameObject BloodEffect;
	public GameObject EffectPoint;
	public GameObject DragonHitEffectParticle;

	[Header("Dead Types")]
	public DeadType DeadEffect;
	public DestroyRagdoll RagDoll;
	public GameObject ChildThrowing;
	public GameObject DeadReplacement;
	public GameObject Particle;
	public GameObject Current;

	[Header("Air Dead")]
	public bool ApplyTorqueOnDead;

	[Header("Giant Control")]
	public float GiantAnimationSpeed = 2f;


	[Space(10)]
	public bool Fly;


	public Transform HitPoint;


}
