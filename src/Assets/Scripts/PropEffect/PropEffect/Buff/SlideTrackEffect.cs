/*
 * Rides the hero along a slider. init takes the SliderJoint2D and SliderSeat from ps, clears
 * canStand and canGrab, plays Mount and listens for OnPropEffectAdd. It allows jumping off after
 * 0.5 s and spawns a replacement seat, which is hidden on clients. The ride ends through
 * GetOffByJump, GetOffSlider or a debuff landing on this hero, each of which leads to DestroyMe.
 * Removal destroys the joint, breaks the old seat, removes the new seat and sets the animator back
 * to running. It reports itself as a Buff and stacks with everything, but is not applied together
 * with a FlyBubbleEffect.
 */
using System.Collections;
using UnityEngine;

public class SlideTrackEffect : PropEffect
{
    private SliderJoint2D joint;
    private SliderSeat seat;
    private Hero hero;
    /// <summary>
    /// Stays false for the first 0.5 s, so GetOffByJump does nothing until EnableJump runs.
    /// </summary>
    private bool enableJump;

    private GameObject newSeat;
    private int newSeatId = -1;

    public SlideTrackEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        joint = (SliderJoint2D)ps[0];
        seat = (SliderSeat)ps[1];

        hero = GetComponent<Hero>();
        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canStand", false);
        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canGrab", false);

        StartCoroutine(PlaySeat(hero));

        NotificationCenter.DefaultCenter().AddObserver(this, "OnPropEffectAdd");

        Invoke("EnableJump", 0.5f);

        //生成新的滑梯
        if (SparkNetwork.isServer)
        {
            newSeatId = hero.battleManager.serverBattleManger.ServerInstantiatePrefab("Client/Mechanism/SliderSeat", Vector3.zero, networkView.viewID,
                                                                (int)PrefabTag.Collider);
        }
        else
        {
            newSeat = RMDEMO_Client.Instance.prefabInstantiate("Client/Mechanism/SliderSeat", string.Empty, Vector3.zero, networkView.viewID,
                                                hero.currentView.ShieldHolder, (int)PrefabTag.Collider);
            newSeat.SetActive(false);
        }
    }

    IEnumerator PlaySeat(Hero hero)
    {
        // The server plays Mount once. A client waits a frame, then requests Mount again each
        // frame until layer 0 of the animator reports the Mount state.
        if (SparkNetwork.isServer)
        {
            hero.animationBroadcaster.playAnimation("ViewHolder", hero.playerAnimator, "Mount", false);
        }
        else
        {
            yield return null;
            while (!hero.playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mount"))
            {
                yield return null;
                hero.animationBroadcaster.playAnimation("ViewHolder", hero.playerAnimator, "Mount", false);
            }
        }
    }

    private void EnableJump()
    {
        enableJump = true;
    }

    void OnPropEffectAdd(Notification e)
    {
        EvtPropEffectAddData data = (EvtPropEffectAddData)e.data;
        Hero sender = (Hero)e.sender;
        // Ends the ride only when a Debuff-type effect is added to this same hero and the hero has
        // no ShieldEffect1 component.
        bool dest1 = data.addEffect.EffectType == PropEffectType.Debuff
            && sender == GetComponent<Hero>()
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
        // Unity destroys objects at the end of the frame, so the loop waits until the joint is
        // gone before setting velocity; otherwise the joint would still constrain the jump.
        Destroy(joint);
        while (joint != null) yield return null;

        Rigidbody2D rigidbody = cachedGameObject.GetComponent<Rigidbody2D>();
        Vector2 commonJumpVector = new Vector2(0, 15.0f);
        // Launches upward at 15, keeping horizontal speed, unless the hero is already rising at 15
        // or more; for example, (6, 4) becomes (6, 15), while (6, 18) is left as it is.
        if (rigidbody.velocity.y < 15.0f)
        {
            commonJumpVector.x = rigidbody.velocity.x;
            rigidbody.velocity = commonJumpVector;
        }

        DestroyMe();
    }

    public void GetOffSlider()
    {
        Destroy(joint);
        DestroyMe();
    }

    protected override void onRemoveEffect()
    {
        if (joint != null)
        {
            Destroy(joint);
        }
        if (seat != null)
        {
            seat.SeatBreak();
        }
        if (newSeat != null)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(newSeat);
        }
        if (newSeatId != -1)
        {
            hero.battleManager.serverBattleManger.serverDestroyGO(newSeatId);
        }

        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canStand", true);
        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "canGrab", true);
        hero.animationBroadcaster.playAnimation("ViewHolder", hero.playerAnimator, "run", false);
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
