/*
 * Buff that lasts 15 s through a DestroyMe timer; init ignores its arguments and removal only
 * logs. It refuses to be applied alongside a FinishEffect, and refuses stacking with any
 * DebuffEffect and with the slide-track, fly-bubble and slide-trunk effects.
 */
using UnityEngine;

/// <summary>
/// 猫的特效，15秒左右消失
/// </summary>
public class PetEffect : HitLessEffect
{
    public PetEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        Invoke("DestroyMe", 15.0f);
    }

    protected override void onRemoveEffect()
    {
        Spark.SparkLog.Log("pet effect removed");
    }

    //该道具不与终点标志同时用
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect is FinishEffect)
        {
            return false;
        }
        return true;
    }

    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Buff;
        }
    }

    //不与任何debuff状态的效果叠加
    public override bool canStackWith(PropEffect otherEffect)
    {
        // This type check also covers every subclass of DebuffEffect.
        if (otherEffect is DebuffEffect)
        {
            return false;
        }
        if (otherEffect is SlideTrackEffect)
        {
            return false;
        }
        if (otherEffect is FlyBubbleEffect)
        {
            return false;
        }
        if (otherEffect is SlideTrunkEffect)
        {
            return false;
        }

        return true;
    }
}
