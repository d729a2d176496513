/*
 * Freezes the catching hero for a while. init takes the time in seconds from ps[0], which must be
 * a boxed float or the cast fails, and an optional caught Hero from ps[1]. It turns off control,
 * items, pets and standing, zeroes the velocity and schedules DestroyMe. onRemoveEffect turns
 * those four flags back on, unless the owner is already gone.
 */
using UnityEngine;

/// <summary>
/// 黑人抓住一个跑者 (EscapeBlackMan.HeroCatched): 抓人的 time 秒里黑人停下, 不能操作和使用道具。参数: 时间, 被抓的角色。
/// </summary>
public class BlackManCatchingEffect : PropEffect
{
    private Hero owner;
    private Hero catchedHero;

    public override void init(params object[] ps)
    {
        float time = (float)ps[0];
        catchedHero = ps.Length > 1 ? (Hero)ps[1] : null;
        owner = GetComponent<Hero>();

        owner.Controllable = false;
        owner.CanUseItem = false;
        owner.CanMountPet = false;
        owner.CanStand = false;
        owner.cachedRigidBody2D.velocity = Vector2.zero;

        Invoke("DestroyMe", time);
        Spark.SparkLog.Log(owner + " catching " + catchedHero + ",time=" + time);
    }

    protected override void onRemoveEffect()
    {
        if (owner == null)
        {
            return;
        }
        owner.Controllable = true;
        owner.CanUseItem = true;
        owner.CanMountPet = true;
        owner.CanStand = true;
    }

    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Buff;
        }
    }

    public override bool canApplyWith(PropEffect otherEffect)
    {
        return true;
    }

    /// <summary>
    /// Returns false only against another BlackManCatchingEffect; every other effect may stack with
    /// it.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is BlackManCatchingEffect)
        {
            return false;
        }
        return true;
    }
}
