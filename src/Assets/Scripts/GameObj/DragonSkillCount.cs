/*
 * Turns repeated contact with a frozen ground area into rising drag on the hero this sits on.
 * HitByFrozenGround skips the caster, a mounted hero and any hero carrying one of seven listed
 * effects. Otherwise it adds a hit, and on the eighth applies DragonSkillEffect2 for 1.5 seconds
 * and starts over. The count clears two seconds after the last hit, and drops by three (or to
 * zero) once the hero leaves the ground. Every change passes through the HitCount setter, which
 * sets the drag.
 */
using UnityEngine;

public class DragonSkillCount : SparkBehaviour
{
    private const int Frozen_Count = 8;
    private const int Jump_Sub_Count = 3;

    private Hero target;
    private int hitCount = 0;
    
    private bool startCheckGround;


    //冰霜地带碰冰冻大炎龙
    public void HitByFrozenGround(Hero owner)
    {
        // Looked up on the first call. The timer, the setter and FixedUpdate only touch target
        // after a counted hit, so it is set by then.
        if (target == null)
        {
            target = GetComponent<Hero>();
        }
        //释放者怪物不受冰冻
        if (target == owner)
        {
            return;
        }
        //地精减速时，不受冻结影响
        if (target.mounting)
        {
            return;
        }
        // The count is read once. Each loop below returns on its first match, so a hero with any
        // of these effects gains no hit.
        int len = target.CurrentPropEffect.Count;
        for (int i = 0; i < len; i++)
        {
            if (target.CurrentPropEffect[i] is ShieldEffect1)
            {
                return;
            }
        }
        for (int i = 0; i < len; i++)
        {
            if (target.CurrentPropEffect[i] is UniqueWaterEffect)
            {
                return;
            }
        }
        for (int i = 0; i < len; i++)
        {
            if (target.CurrentPropEffect[i] is DieEffect)
            {
                return;
            }
        }
        for (int i = 0; i < len; i++)
        {
            if (target.CurrentPropEffect[i] is SpeedUpEffect5)
            {
                return;
            }
        }
        for (int i = 0; i < len; i++)
        {
            if (target.CurrentPropEffect[i] is UniqueFlyEffect)
            {
                return;
            }
        }

        for (int i = 0; i < len; i++)
        {
            if (target.CurrentPropEffect[i] is BlackManCatchingEffect)
            {
                return;
            }
        }
        for (int i = 0; i < len; i++)
        {
            if (target.CurrentPropEffect[i] is CatchedByBlackManEffect)
            {
                return;
            }
        }

        HitCount += 1;
        startCheckGround = true;
        // Example: hits one to seven give drag 2, 2, 3, 4, 5, 6, 7. The eighth applies the effect,
        // and setting the count to 0 restores the hero's initial drag.
        if (HitCount >= Frozen_Count)
        {
            AttackSt attack = new AttackSt();
            attack.owner = owner;
            attack.attackValue = 0;
            attack.attackRation = 0;
            target.setPropEffect("DragonSkillEffect2", attack, 1.5f);
            HitCount = 0;
        }
        // Restarting the timer on every counted hit means the count clears two seconds after the
        // last hit, not the first.
        CancelInvoke("RestoreVelcity");
        Invoke("RestoreVelcity", 2f);
    }

    void RestoreVelcity()
    {
        HitCount = 0;
    }

    int HitCount
    {
        get { return hitCount; }
        set
        {
            hitCount = value;
            if (hitCount == 0)
            {
                target.cachedRigidBody2D.drag = target.InitLinearGrag;
                return;
            }
            if (hitCount == 1)
            {
                // Only the first hit cuts velocity, once, by 10 percent; later hits change drag
                // alone.
                target.cachedRigidBody2D.velocity *= 0.9f;
                target.cachedRigidBody2D.drag = 2f;
                return;
            }
            else
            {
                target.cachedRigidBody2D.drag = hitCount;
                return;
            }
        }
    }

    void FixedUpdate()
    {
        //在空中后欧式阻力变小，除非达到8次，否则重置
        if (startCheckGround && target.IsOnGround == false)
        {
            if (HitCount <= 3)
            {
                HitCount = 0;
            }
            else
            {
                HitCount = HitCount - 3;
            }
            startCheckGround = false;
        }
    }
}
