/*
 * Applies a jellyfish shock. init reads a resist value and a sender from ps, and calls
 * reduceStamina with the value divided by 100. If that returns true, the effect is only posted,
 * with its second flag true. Otherwise the HitByLight morph plays: the server sends it by RPC,
 * while a client plays it locally and also sends it by RPC outside PVE. Item use, grabbing,
 * standing and control are then taken away, the body is stopped and DestroyMe is scheduled after
 * 0.6 s. Removal undoes the morph in the same way and gives the four abilities back.
 */
using UnityEngine;

/// <summary>
/// 水母电击效果，在场上持续存在一定时间，后消失
/// </summary>
public class JellyFishEffect : DebuffEffect
{
    protected Hero target;

    public JellyFishEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        // ps[0] must be a boxed int resist value, scaled to a fraction, so 50 becomes 0.5f; ps[1]
        // must be the sending Hero.
        int resistValue = (int)ps[0];
        Hero sender = (Hero)ps[1];
        string poseName = "HitByLight";
        target = GetComponent<Hero>();

        //是否反抗成功
        if (target.reduceStamina(resistValue / 100f, (int)DebuffType))
        {
            target.PostPropEffectManual(this, true, false, sender);
        }
        //反抗失败
        else
        {
            //电击效果开始
            if (SparkNetwork.isServer)
            {
                SparkNetworkView.serverCallRPC(target.networkView, "morph", uLink.RPCMode.Others,
                    poseName, uLink.Network.timeInMillis);
            }
            else
            {
                // In PVE the morph is only played locally; in other modes it is also sent to the
                // server by RPC.
                if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
                {
                    SparkNetworkView.clientCallRPC(networkView, "morph",
                        poseName, uLink.Network.timeInMillis);
                }
                target.StartCoroutine(target.morph(poseName, 0));
            }

            target.CanUseItem = false;
            target.CanGrab = false;
            target.CanStand = false;
            target.Controllable = false;

            // Zeroing the velocity stops the hero where it is for the length of the shock.
            target.cachedRigidBody2D.velocity = Vector2.zero;

            Invoke("DestroyMe", 0.6f);

            isInited = true;

            target.PostPropEffectManual(this, false, false, sender);
        }
    }

    protected override void onRemoveEffect()
    {
        // isInited is set only in the failed-resist branch, so a resisted hit skips all restoring.
        if (!isInited)
        {
            return;
        }

        base.onRemoveEffect();

        //电击效果结束
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(target.networkView, "unMorph", uLink.RPCMode.Others, uLink.Network.timeInMillis, true);
        }
        else
        {
            target.StartCoroutine(target.unMorph(0, true)); //显示角色

            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            {
                SparkNetworkView.clientCallRPC(networkView, "unMorph", uLink.Network.timeInMillis, true);
            }
        }

        target.CanUseItem = true;
        target.CanGrab = true;
        target.CanStand = true;
        target.Controllable = true;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.JellyFish;
        }
    }
}
