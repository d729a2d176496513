/*
 * Sets only the duration and the stacking rules for the hitless effect and its short post-debuff
 * variant; removal has nothing to undo.
 */
using UnityEngine;

/// <summary>
/// 无敌效果: 持有时减益效果加不上 (DebuffEffect.canApplyWith), 被击中也不扣能量 (Hero.ReduceEnergyWhenHit).
/// 参数: 持续时间 (秒), 不给则一直持续到被移除。
/// </summary>
public class HitLessEffect : PropEffect
{
    public override void init(params object[] ps)
    {
        // ps[0] must be a boxed float or the cast throws; with no argument no timer is set, so the
        // effect lasts until something removes it.
        if (ps.Length > 0)
        {
            Invoke("DestroyMe", (float)ps[0]);
        }
    }

    protected override void onRemoveEffect()
    {
    }

    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Hitless;
        }
    }

    //该效果不与终点标志同时用
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect is FinishEffect)
        {
            return false;
        }
        return true;
    }

    //同一种无敌效果只留最新的一个
    public override bool canStackWith(PropEffect otherEffect)
    {
        // This compares exact types, so a HitLessAfterDebuff does not block a plain HitLessEffect,
        // and the reverse holds too.
        if (otherEffect.GetType() == GetType())
        {
            return false;
        }
        return true;
    }
}

/// <summary>
/// 减益效果结束后的短暂无敌 (DebuffEffect.onRemoveEffect 加上), 免得被连续控制。
/// </summary>
public class HitLessAfterDebuff : HitLessEffect
{
    private const float DURATION = 1f;

    public override void init(params object[] ps)
    {
        base.init(DURATION);
    }
}
