/*
 * Casting plays the cast animation and powers off the motor, so the pet stops in place; Start must
 * run before castSkill.
 */
using UnityEngine;

public class PetFire1 : Pet
{
    Animator animator;

    PetMotor motor;

    // Use this for initialization
    void Start()
    {
        animator = this.GetComponentInChildren<Animator>();
        motor = this.GetComponent<PetMotor>();
    }
    public override void castSkill()
    {
        animator.SetTrigger("cast");
        motor.PowerOn = false;
        this.cachedRigidBody2D.velocity = Vector2.zero;
    }

    public void AniCast()
    {
    }
}
