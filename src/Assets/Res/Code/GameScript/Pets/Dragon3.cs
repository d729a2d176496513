/*
 * Third dragon tier that chains a second ground-pound. After the first landing hit, the owner is
 * launched upward at vertical speed 15 with control off. Once the owner is airborne, FixedUpdate
 * re-arms the landing check, and the second landing hits again and hands control back. A new air
 * jump resets the chain.
 */
using UnityEngine;

public class Dragon3 : Dragon2
{
    bool secondSkill = false;
    bool checkAir = false;

    protected override void PushDownSkill()
    {
        base.PushDownSkill();

        if (secondSkill)
        {
            owner.Controllable = true;
        }

        if (!secondSkill)
        {
            secondSkill = true;
            owner.cachedRigidBody2D.velocity = new Vector2(owner.cachedRigidBody2D.velocity.x, 15);

            checkAir = true;

            owner.Controllable = false;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (checkAir && !owner.IsOnGround)
        {
            if (anim != null)
            {
                anim.SetBool("airJump", true);
            }
            startCheckGround = true;
            checkAir = false;
        }
    }

    protected override void OnAirJump()
    {
        base.OnAirJump();
        secondSkill = false;

    }
}
