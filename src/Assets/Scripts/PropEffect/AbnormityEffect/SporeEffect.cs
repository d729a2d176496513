/*
 * Applies a spore hit unless reduceStamina(0.2f, Spore) returns true. On a hit the hero stumbles,
 * loses control and standing, and runs at a reduced maximum speed with a slow-down effect and the
 * isRunSlow animation flag. Standing comes back after 1 s, and the whole effect is removed after 2
 * s, when speed, effect, flag and control are restored.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 孢子的效果，在场上持续存在一定时间，后消失
/// </summary>
public class SporeEffect : DebuffEffect
{
    protected Hero target;

    public SporeEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        target = GetComponent<Hero>();
        //是否反抗成功
        if (!target.reduceStamina(0.2f, (int)DebuffEffectType.Spore))
        {
            StartCoroutine(playAnimation("stumbled"));

            target.Controllable = false;
            target.CanStand = false;

            // slow down
            target.changeMaxSpeed(0.5f);
            //显示孢子特效
            if (target.effectManger != null)
            {
                target.effectManger.PlaySpeedDown();
            }
            //为客户端播放动画状态
            target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "isRunSlow", true);

            Invoke("EnableRun", 1.0f);
            Invoke("DestroyMe", 2.0f);

            isInited = true;
        }
    }

    IEnumerator playAnimation(string state)
    {
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, state, false);

    }

    /// <summary>
    /// Runs 1 s in and gives standing back while switching to run. Control stays off until removal
    /// at 2 s.
    /// </summary>
    private void EnableRun()
    {
        target.CanStand = true;
        StartCoroutine(playAnimation("run"));
    }

    protected override void onRemoveEffect()
    {
        if (!isInited)
        {
            return;
        }

        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
        // restore speed of character
        target.restoreMaxSpeed(0.5f);

        //停止孢子特效
        if (target.effectManger != null)
        {
            target.effectManger.StopSpeedDown();
        }
        //为客户端播放动画状态
        target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "isRunSlow", false);

        target.CanStand = true;
        target.Controllable = true;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}
