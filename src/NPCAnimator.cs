using UnityEngine;

/// <summary>
/// Plays the unit's animation states by name on the Animator found in its children, if it has one.
/// </summary>
public class NPCAnimator : MonoBehaviour
{
    public Animator Anim;
    [Header("States")]
    public string IdleState = "Idle";
    public string ChaseState = "Run";
    public string StrafeState = "Strafe";
    public string AttackState = "Attack";
    public string AttackState1 = "Attack1";
    public string DamageState = "Damage";
    public string DeathState = "Death";

    public void Init()
    {
        Anim = GetComponentInChildren<Animator>();
    }

    public void UpdateAnimator(string State)
    {
        if (Anim != null)
        {
            Anim.Play(State);
        }
    }

    public void ChangeSpeed(float Speed)
    {
        if (Anim != null)
        {
            Anim.speed = Speed;
        }
    }
}
