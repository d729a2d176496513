/*
 * Puts a hero into a timed death state and then revives it. init takes away grab, stand, item use,
 * control and pet mounting, stops the body, plays the die animation one frame later, spawns the
 * reviving prefab and posts the die notifications. If the hero carries an unused Buff111, revival
 * runs at once and the effect lasts one second. Otherwise ImRevived is scheduled one second before
 * the end, while IncreaseAta tops up stamina every 0.01 seconds. When the effect is removed,
 * onRemoveEffect restores control, sets stamina from the buff percent or to full, and destroys
 * both prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色死亡效果
/// </summary>
public class DieEffect : HitLessEffect
{
    /// <summary>
    /// Shared object reference passed as the sender key when init posts OnHeroDie.
    /// </summary>
    public static object HERO_DIE = new object();
    private string reviveing = "Client/Props/PropEffect/Reviveing";
    private string revived = "Client/Props/PropEffect/revived";
    /// <summary>
    /// Both ids stay -1 on clients, because only the server branches assign them.
    /// </summary>
    private int reviveingGoId = -1;
    private int revivedGoId = -1;

    /// <summary>
    /// Read from ps[0] in init and forced to 1 when Buff111 revives the hero.
    /// </summary>
    private float duration;

    private Hero hero;
    private GameObject reviveingGo;
    private GameObject revivedGo;

    //时间段里面每次刷新血量的增量
    private float AddStaPerTick;

    /// <summary>
    /// A value of 0 makes onRemoveEffect restore full stamina. A positive value is a fraction of
    /// MaxStamina, capped at 1.
    /// </summary>
    private float recoverdByBuff = 0;

    public override void init(params object[] ps)
    {
        Spark.SparkLog.Log("die effect init!");
        // ps[0] must be a boxed float. Unboxing a boxed int here throws InvalidCastException.
        duration = (float)ps[0];
        hero = this.GetComponent<Hero>();
        hero.CanGrab = false;
        hero.CanStand = false;
        hero.CanUseItem = false;
        hero.Controllable = false;
        hero.CanMountPet = false;
        hero.cachedRigidBody2D.velocity = Vector3.zero;
        if (hero.playerAnimator != null)
        {
            hero.playerAnimator.StopPlayback();
        }
        StartCoroutine(playAnimation());
        // The server keeps only an integer id for later serverDestroyGO. A client keeps the
        // GameObject, parented to the hero's transform.
        if (SparkNetwork.isServer)
        {
            reviveingGoId = hero.battleManager.serverBattleManger.ServerInstantiatePrefab(reviveing, Vector3.zero, hero.networkView.viewID, 9);
        }
        else
        {
            reviveingGo = RMDEMO_Client.Instance.prefabInstantiate(reviveing, string.Empty, Vector3.zero, hero.networkView.viewID, hero.cachedTransform, 9);
        }
        if (hero is Player)
        {
            // true marks the player as dead. onRemoveEffect posts the same event with false.
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnPlayerDie], true);
        }
        this.PostEvent(HERO_DIE, "OnHeroDie", hero);
        Buff111 buff = hero.GetComponent<Buff111>();
        // The buff works once. IsUsed is set after its RecoverPrecent has been copied.
        if (buff != null && !buff.IsUsed)
        {

            // Shortens the effect to one second, so the DestroyMe scheduled below fires after 1
            // second.
            duration = 1;
            ImRevived();
            recoverdByBuff = buff.RecoverPrecent;
            buff.IsUsed = true;
            
        }
        else
        {
            //- 定时修改血量
            var tickDe = duration - 1;
            var reviveBefore = 0.5f;
            // Revival plays one second before the end. For example, duration 5 calls ImRevived at
            // 4 s.
            Invoke("ImRevived", tickDe);

            //防止血量不够
            AddStaPerTick = (hero.heroAttr.MaxStamina * 0.01f) / (tickDe - reviveBefore);
            // Example: MaxStamina 100 and duration 5 give 1 / (4 - 0.5) ≈ 0.286 stamina per call,
            // from 0.5 s on. Duration must exceed 1.5 for the divisor to be positive; at exactly
            // 1.5 the float division yields infinity.
            InvokeRepeating("IncreaseAta", reviveBefore, 0.01f);
        }

        Invoke("DestroyMe", duration);

        // Stays Die until onRemoveEffect sets it back to Run.
        hero.RunStatus = Hero.HeroRunStatus.Die;

        if (hero.faceManager != null)
        {
            hero.faceManager.SetHeroFace(HeroFaceManager.FaceType.Angry);
        }

 
        if (hero is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.heal);

        }
    }

    IEnumerator playAnimation()
    {
        // Waits one frame, so the die animation starts after the rest of init has run.
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", hero.playerAnimator, "die");
    }

    /// <summary>
    /// 增加血量
    /// </summary>
    void IncreaseAta()
    {
        //用stamina属性人物暂时死亡时期不会显示stamina变化
        hero.Stamina += AddStaPerTick;
        hero.NotifyStaChange(AddStaPerTick);
    }

    /// <summary>
    /// 复活。
    /// </summary>
    void ImRevived()
    {
        // Fetches the hero again, because this method can run from Invoke well after init.
        hero = this.GetComponent<Hero>();
        // Set true here and cleared as the last animation step of onRemoveEffect.
        animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "revive", true);
        if (SparkNetwork.isServer)
        {
            revivedGoId = hero.battleManager.serverBattleManger.ServerInstantiatePrefab(revived, Vector3.zero, hero.networkView.viewID, 9);
        }
        else
        {
            revivedGo = RMDEMO_Client.Instance.prefabInstantiate(revived, string.Empty, Vector3.zero, hero.networkView.viewID, hero.cachedTransform, 9);
        }
        if (hero is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.revive);
        }

    }
    protected override void onRemoveEffect()
    {
        Spark.SparkLog.Log("die effect removed  hero.Stamina =" + hero.Stamina);
        hero = this.GetComponent<Hero>();
        hero.CanGrab = true;
        hero.CanStand = true;
        hero.CanUseItem = true;
        hero.Controllable = true;
        hero.CanMountPet = true;
        // Example: RecoverPrecent 0.5 with MaxStamina 200 leaves the hero at 100. A value of 1.4
        // is capped to 1, which gives full stamina.
        if (recoverdByBuff > 0)
        {
            if (recoverdByBuff > 1)
            {
                recoverdByBuff = 1;
            }
            hero.Stamina = hero.heroAttr.MaxStamina * recoverdByBuff;
            animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "revive", true);
        }
        else
        {
            hero.Stamina = hero.heroAttr.MaxStamina;
        }
        
        // Server and client each destroy whatever they created in init and ImRevived: ids on the
        // server, objects on the client.
        if (SparkNetwork.isServer)
        {
            hero.battleManager.serverBattleManger.serverDestroyGO(revivedGoId);
            hero.battleManager.serverBattleManger.serverDestroyGO(reviveingGoId);

        }
        else
        {
            RMDEMO_Client.Instance.destroyNetworkGO(revivedGo);
            RMDEMO_Client.Instance.destroyNetworkGO(reviveingGo);
        }
        if (hero is Player)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnPlayerDie], false);
        }
        animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "revive", false);
        hero.RunStatus = Hero.HeroRunStatus.Run;
    }
    #region IPropEffect 成员

    public override PropEffectType EffectType
    {
        get { return PropEffectType.Buff; }
    }


    /// <summary>
    /// Refuses to coexist with FinishEffect and ChansferDoorEffect. Every other effect is allowed.
    /// </summary>
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect is FinishEffect)
        {
            return false;
        }
        if (otherEffect is ChansferDoorEffect)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Never stacks with any other effect.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        return false;
    }

    #endregion
}
