/*
 * Sets how buffs of one family interact on the same hero. ExclusiveBuff keeps one buff per type T:
 * adding one cancels every other T of lower or equal priority, while a higher one cancels the
 * newcomer. StackableBuff merges the durations instead. Ignite, SpeedGlue and Stun apply their
 * effects in onAdd and undo them in onRemove, which runs only on expiry, not on cancellation.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Exclusive type buff. 
/// Only one buff of the same type can be in effect at the same time. 
/// The previous buff will be removed if add the same type buff.
/// </summary>
public class ExclusiveBuff<T> : BuffBase where T : BuffBase
{
    public override void onAdd()
    {
        base.onAdd();
        BuffBase[] buffs = GetComponents<T>();
        foreach (BuffBase bb in buffs)
        {
            if (bb != this)
            {
                // Equal priority favours the newcomer. Destroy waits until the end of the frame,
                // so cancelled buffs still appear in GetComponents during this loop.
                if (bb.Priority <= this.Priority)
                {
                    bb.CancelMe();
                }
                else
                {
                    this.CancelMe();
                }
            }
        }
    }
}

public class FireBuff : ExclusiveBuff<FireBuff> { }

[RequireComponent(typeof(Hero))]
public class Ignite : FireBuff
{
    public override void onAdd()
    {
        base.onAdd();
        owner.Controllable = false;
        // Set after the exclusion check, so fire lasts 5 seconds; the jump loop ends when the
        // component is cancelled or destroyed.
        this.Duration = 5;
        StartCoroutine("repeatlyJump");
    }

    
    public override void onRemove()
    {
        base.onRemove();
        owner.Controllable = true;
        // Also removes the flame object that the fire pet attached to the hero.
        var light = owner.GetComponentInChildren<PetFire1_Light>();
        if(light != null)
        {
            Destroy(light.cachedGameObject);
        }
    }

    public override void onCancel()
    {
        base.onCancel();
        StopCoroutine("repeatlyJump");
    }

    IEnumerator repeatlyJump()
    {
        while (true)
        {
            owner.jump();
            yield return new WaitForSeconds(1);
        }
    }
}


public class SpeedBuff : ExclusiveBuff<SpeedBuff> { }

public class SpeedGlue : SpeedBuff
{
    Hero hero;
    System.Action restoreSpeed;
    public override void onAdd()
    {
        base.onAdd();
        Duration = 5;
        hero = cachedGameObject.GetComponent<Hero>();
        // Takes over an older glue's restore action, so the speeds saved before any glue come back
        // rather than the glued 45 and 10. The older glue is left with nothing to restore.
        foreach (SpeedGlue glue in GetComponents<SpeedGlue>())
        {
            if (glue != this && glue.restoreSpeed != null)
            {
                restoreSpeed = glue.restoreSpeed;
                glue.restoreSpeed = null;
            }
        }
        if (restoreSpeed == null)
        {
            var oldMaxSpeed = hero.MaxSpeed;
            var oldJumpSpeed = hero.JumpSpeed;
            restoreSpeed = () => { hero.MaxSpeed = oldMaxSpeed; hero.JumpSpeed = oldJumpSpeed; };
        }
        hero.MaxSpeed = 45;
        hero.JumpSpeed = 10;
    }

    public override void onRemove()
    {
        base.onRemove();
        if (restoreSpeed != null)
        {
            restoreSpeed();
            restoreSpeed = null;
        }
    }
}

/// <summary>
/// Stackable type buff. Add duration if the buff with the same type exists.
/// </summary>
public class StackableBuff<T> : BuffBase where T : BuffBase
{
    public override void onAdd()
    {
        base.onAdd();
        BuffBase[] buffs = GetComponents<T>();
        foreach (BuffBase bb in buffs)
        {
            if (bb != this)
            {
                if (bb.Priority <= this.Priority)
                {
                    // E.g. an existing 3-second buff and a new 2-second one of equal priority
                    // leave the new buff with 5 seconds.
                    this.Duration += bb.Duration;
                    bb.CancelMe();
                }
                else
                {
                    bb.Duration += this.Duration;
                    this.cancelAdd = true;
                    this.CancelMe();
                }
            }
        }
    }
}

public class Stun : ExclusiveBuff<Stun>
{
    public Stun()
        : base()
    {
        // Default of 2 seconds, set at construction before Start runs.
        Duration = 2;
    }

    public override void onAdd()
    {
        base.onAdd();
        // base.onAdd may have cancelled this stun in favour of a higher-priority one, and then its
        // effects are skipped.
        if (!this.cancelAdd)
        {
            this.GetComponent<RunMotor>().enabled = false;
            cachedRigidBody2D.velocity = Vector2.zero;
            owner.Controllable = false;
            if (owner.GetType() == typeof(Player))
            {
                ((Player)owner).CamCloseUp = true;
            }
            Debug.Log("Stunned.");
        }
    }

    public override void onRemove()
    {
        base.onRemove();
        this.GetComponent<RunMotor>().enabled = true;
        owner.Controllable = true;
        if (owner.GetType() == typeof(Player))
        {
            ((Player)owner).CamCloseUp = false;
        }
        Destroy(this);
        Debug.Log("Stun removed.");
    }
}
