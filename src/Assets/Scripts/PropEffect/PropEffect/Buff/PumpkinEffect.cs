/*
 * Applies the pumpkin debuff. init takes control away, shows a pumpkin above the hero (the server
 * keeps an id, a client keeps an object under PumpkinHolder), sets a lazy face, posts itself and
 * schedules DestroyMe after the given time. If the hero is climbing, it also knocks the hero down
 * at once, removes the pumpkin and ends the effect after a short wait. Removal destroys any
 * pumpkin still recorded, plays GetUp and gives control and standing back.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// 南瓜，被碰到后角色停止奔跑状态，同时具有表情变化，继续奔跑会被卡在那，不能操作，5秒后（可自定义）恢复
/// </summary>
public class PumpkinEffect : DebuffEffect
{
    private Hero target;
    private GameObject pumpkin;
    private int pumpkinId = -1;

    public PumpkinEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        base.init();

        // ps[0] is the duration in seconds as a boxed float, and ps[1] is the sending Hero.
        float time = ps == null ? 5 : (float)ps[0];
        Invoke("DestroyMe", time);
        Hero sender = (Hero)ps[1];
        target = GetComponent<Hero>();

        // mark player not controllable
        target.Controllable = false;

        //在角色头顶上显示南瓜特效
        string targetPath = "Client/Props/HeroOctopus/pumpkin";
        if (SparkNetwork.isServer)
        {
            pumpkinId = target.battleManager.serverBattleManger.ServerInstantiatePrefab(targetPath, Vector3.zero, target.networkView.viewID,
                                                              (int)PrefabTag.BuffLayer);
        }
        else
        {
            pumpkin = RMDEMO_Client.Instance.prefabInstantiate(targetPath, string.Empty, Vector3.zero, target.networkView.viewID,
                                                    target.currentView.PumpkinHolder, (int)PrefabTag.BuffLayer);
        }

        if (target.Climbing)
        {
            ClimbBegin();
        }

        //脸部效果通知
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }

        target.PostPropEffectManual(this, false, false, sender);
    }

    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
        if (pumpkin != null)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(pumpkin);
        }
        if (pumpkinId != -1)
        {
            target.battleManager.serverBattleManger.serverDestroyGO(pumpkinId);
        }
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "GetUp", false);
        target.Controllable = true;
        target.CanStand = true;
    }

    public void ClimbBegin()
    {
        StartCoroutine(climbed());
    }

    /// <summary>
    /// Handles the climbing case: stumbled plays and standing is removed. On a client the pumpkin
    /// gets startDestroy and 0.5 s before it is destroyed. After 1 s more the effect ends, about
    /// 1.5 s after the hit rather than after the given time.
    /// </summary>
    IEnumerator climbed()
    {
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "stumbled", false);
        target.CanStand = false;
        if (pumpkin != null)
        {
            pumpkin.GetComponent<Pumpkin>().startDestroy();
            yield return new WaitForSeconds(.5f);
            RMDEMO_Client.Instance.destroyNetworkGO(pumpkin);
        }
        if (pumpkinId != -1)
        {
            target.battleManager.serverBattleManger.serverDestroyGO(pumpkinId);
        }
        yield return new WaitForSeconds(1.0f);
        DestroyMe();

    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.PetSkill;
        }
    }
}
