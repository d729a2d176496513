/*
 * Slides the hero down a trunk on the SliderJoint2D from ps[0]. init clears canStand and canGrab,
 * plays ClimbDown, listens for added effects and allows a jump-off after 0.1 s. It also makes an
 * AI hero jump off after 0.4 s and disables RunMotor. The slide ends by GetOffByJump, GetOffSlider
 * or a debuff hitting this hero, each calling DestroyMe. Removal re-enables RunMotor, destroys the
 * joint, restores the animator flags and plays JumpUp.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 滑下树干的特效
/// </summary>
public class SlideTrunkEffect : PropEffect
{
    private SliderJoint2D joint;
    private Hero hero;
    private bool enableJump;

    public SlideTrunkEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        joint = (SliderJoint2D)ps[0];  //滑轨组件
        //播放动画
        hero = GetComponent<Hero>();
        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canStand", false);
        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canGrab", false);

        StartCoroutine(PlaySeat(hero));

        NotificationCenter.DefaultCenter().AddObserver(this, "OnPropEffectAdd");

        Invoke("EnableJump", 0.1f);  //一定时间间隔后允许跳跃离开

        if (hero is AI)
        {
            // By 0.4 s enableJump is already true from the 0.1 s timer, so the AI jump always goes
            // through.
            Invoke("GetOffByJump", 0.4f);
        }
        hero.GetComponent<RunMotor>().enabled = false; //暂停角色控制
    }

    private void EnableJump()
    {
        enableJump = true;
    }

    IEnumerator PlaySeat(Hero hero)
    {
        if (SparkNetwork.isServer)
        {
            hero.animationBroadcaster.playAnimation("ViewHolder", hero.playerAnimator, "ClimbDown", false);
        }
        else
        {
            yield return null;
            // Works like SlideTrackEffect's PlaySeat but with ClimbDown: a client requests it
            // again each frame until layer 0 shows it.
            while (!hero.playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("ClimbDown"))
            {
                yield return null;
                hero.animationBroadcaster.playAnimation("ViewHolder", hero.playerAnimator, "ClimbDown", false);
            }
        }
    }

    void OnPropEffectAdd(Notification e)
    {
        EvtPropEffectAddData data = (EvtPropEffectAddData)e.data;
        Hero sender = (Hero)e.sender;
        bool dest1 = data.addEffect.EffectType == PropEffectType.Debuff
            && sender == hero
            && sender.GetComponent<ShieldEffect1>() == null;  //吸收debuff的主机没吃到该效果时需自行移除
        if (dest1)
        {
            DestroyMe();
        }
    }

    public void GetOffByJump()
    {
        if (enableJump)
        {
            StartCoroutine(jump());
        }
    }

    private IEnumerator jump()
    {
        Destroy(joint);
        while (joint != null) yield return null;

        Rigidbody2D rigidbody = cachedGameObject.GetComponent<Rigidbody2D>();
        // Unlike the track jump, this sets a fixed (12, 15) and drops the current horizontal
        // speed, again only when vertical speed is below 15.
        Vector2 commonJumpVector = new Vector2(12.0f, 15.0f);
        if (rigidbody.velocity.y < 15.0f)
        {
            rigidbody.velocity = commonJumpVector;
        }

        DestroyMe();
    }

    public void GetOffSlider()
    {
        //还是正常滑动速度
        Rigidbody2D rigidbody = cachedGameObject.GetComponent<Rigidbody2D>();
        // Leaves the trunk with a fixed (4, 10) unless the hero is already rising at 15 or more;
        // the joint is left for onRemoveEffect to destroy.
        Vector2 commonJumpVector = new Vector2(4, 10.0f);
        if (rigidbody.velocity.y < 15.0f)
        {
            rigidbody.velocity = commonJumpVector;
        }

        DestroyMe();
    }

    protected override void onRemoveEffect()
    {
        // The RunMotor disabled in init must be re-enabled here, or the hero would stay without
        // run control after the slide.
        hero.GetComponent<RunMotor>().enabled = true;  //恢复角色控制
        if (joint != null)
        {
            Destroy(joint);
        }

        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canStand", true);
        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canGrab", true);
        hero.animationBroadcaster.playAnimation("ViewHolder", hero.playerAnimator, "JumpUp", false);
    }

    public override bool canApplyWith(PropEffect otherEffect)
    {
        //不受外部效果干扰
        if (otherEffect is FlyBubbleEffect)
        {
            return false;
        }
        return true;
    }

    public override PropEffectType EffectType
    {
        get
        {
            //实际上是debuff，但设置成debuff的话会计入debuff数量当中，影响行为判定
            return PropEffectType.Buff;
        }
    }

    //所有效果均可与之同时存在
    public override bool canStackWith(PropEffect otherEffect)
    {
        return true;
    }
}
