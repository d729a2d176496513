/*
 * Mount that turns the owner's air jump into a ground-pound. The air-jump callback sets the
 * "airJump" animation flag and arms a landing check. On the first physics step after that where
 * the owner is on the ground, FixedUpdate stops the owner, shakes a player's camera and hits the
 * non-friendly heroes. AI owners also get a repeating check that jumps when enough enemies are
 * close. PetDestroy clears the callback so the owner stops calling into this pet.
 */
using System.Collections.Generic;
using UnityEngine;

// 龙宝宝，跳起来砸人。
public class Dragon1 : Mount
{
    public const float HIT_RADIUS = 10;

    /// <summary>
    /// Set by OnAirJump and cleared after one landing, so each air jump produces one ground-pound;
    /// subclasses also set it directly.
    /// </summary>
    protected bool startCheckGround = false;

    public override void init(Hero owner,float speedRatio)
    {
    	base.init(owner, speedRatio);
        owner.AirJumpCallBack = OnAirJump;
        if (owner is AI)
        {
            // First runs after 1 s and then every 0.2 s while this component is active; the string
            // must match the method name exactly.
            InvokeRepeating("AIJump", 1, 0.2f);
        }
    }

    protected virtual void OnAirJump()
    {
        if (anim != null)
        {
            anim.SetBool("airJump", true);
        }
        startCheckGround = true;
    }

    protected virtual void FixedUpdate()
    {
        if (startCheckGround && owner.IsOnGround)
        {
            if (anim != null)
            {
                anim.SetBool("airJump", false);
            }
            // Zeroing velocity makes the landing stop dead before the hit goes out.
            owner.cachedRigidBody2D.velocity = Vector2.zero;

            if (owner is Player)
            {
                ((Player)owner).ShakeCamera();
            }

            PushDownSkill();

            startCheckGround = false;
        }
    }

    void AIJump()
    {
        List<Hero> heros;
        if (SparkNetwork.isServer)
        {
            heros = owner.battleManager.Heros;
        }
        else
        {
            heros = ClientBattleManager.Instance.Heros;
        }

        heros = owner.RemoveFriends(heros);

        // Uses straight-line distance. An enemy at offset (6, 6) is about 8.49 away and counts;
        // one at (7, 7) is about 9.9 away and does not.
        var heroList = heros.FindAll(s => (s.cachedTransform.position - owner.cachedTransform.position).magnitude < 9);
        // Requires at least two enemies nearby; a single close enemy does not trigger a jump.
        if (heroList.Count > 1)
        {
            owner.doJump();
        }
    }

    protected virtual void PushDownSkill()
    {
        List<Hero> heros;
        if (SparkNetwork.isServer)
        {
            heros = owner.battleManager.Heros;
        }
        else
        {
            heros = ClientBattleManager.Instance.Heros;
        }

        heros = owner.RemoveFriends(heros);

        // There is no distance filter here. The server and PVP clients send the hit over the
        // network with the owner's view ID, while a PVE client applies it locally through
        // CheckAndHitByDragon.
        for (int i = 0; i < heros.Count; i++)
        {
            if (SparkNetwork.isServer)
            {
                heros[i].NetWorkHitByDragonShake(owner.networkView.viewID);
            }
            else if (!ClientBattleManager.Instance.IsPVE)
            {
                heros[i].NetWorkHitByDragonShake(owner.networkView.viewID);
            }
            else
            {
                heros[i].CheckAndHitByDragon(owner);
            }
        }
    }

    protected override void PetDestroy()
    {
        base.PetDestroy();
        owner.AirJumpCallBack = null;
    }
}
