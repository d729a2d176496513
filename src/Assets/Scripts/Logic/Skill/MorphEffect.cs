/*
 * Morph debuffs turn a Hero into another model for an adjusted duration while cutting its max
 * speed. MorphEffect1 holds the shared flow: morph locally and, on non-PvE clients, mirror it by
 * RPC; apply the speed ratio and a one-second stand lock in durationEffect; on removal, unmorph
 * the same way and restore the ratio. MorphEffect2 to 5 rewrite init and onRemoveEffect with fixed
 * ratios and their own model, adding fall reactions, a jump change or a disappear animation.
 * NewRankRecordEffect is a separate speed buff. Each changeMaxSpeed call is paired with
 * restoreMaxSpeed using the same ratio.
 */
using System;
using System.Collections;
using Spark;
using UnityEngine;

public class MorphEffect1 : DebuffEffect
{
    private float duration;
    /// <summary>
    /// Max speed multiplier given to changeMaxSpeed and again to restoreMaxSpeed; subclasses
    /// overwrite it before durationEffect runs.
    /// </summary>
    protected float ration;
    protected Hero target;    
    GameObject sheepView;
    string prefabName = "Sheep";
    /// <summary>
    /// ps[1] is the base duration and ps[2] the speed ratio; both must be floats.
    /// </summary>
    public override void init(params object[] ps)
    {
        base.init(new object[] { });

        duration = (float)ps[1];
        ration = (float)ps[2];

        target = GetComponent<Hero>();
        // The duration passes through the hero's attribute adjustment for PropType.Morph before
        // any timer uses it.
        duration = target.heroAttr.GetPropDefenceByAddtion(duration, PropType.Morph);
        SparkLog.Log(target + " attacked by morph,duration=" + duration + ", ration=" + ration);

        // The server morphs directly. A client in a non-PvE battle also sends the morph RPC with
        // its network time, then morphs locally.
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.morph(prefabName));
        }
        else
        {
            if(!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
                SparkNetworkView.clientCallRPC(networkView, "morph", new object[] { prefabName, uLink.Network.timeInMillis });
            StartCoroutine(target.morph(prefabName));
        }
        StartCoroutine(durationEffect());

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }

        PlaySound(target);

        Invoke("DestroyMe", duration);
    }

    /// <summary>
    /// Scales max speed by ration, switches off air jumps, standing and item use, and stops motion;
    /// standing comes back after one second.
    /// </summary>
    protected IEnumerator durationEffect()
    {
        target.changeMaxSpeed(ration);
        target.CanAirJump = false;
        target.cachedRigidBody2D.velocity = Vector2.zero;
        target.CanStand = false;
        target.CanUseItem = false;
        yield return new WaitForSeconds(1f);
        target.CanStand = true;
    }

    /// <summary>
    /// Only a Player target plays the morph sound; subclasses may override this.
    /// </summary>
    protected virtual void PlaySound(Hero target)
    {
        if (target is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.morph);
        }
    }

    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        base.onRemoveEffect();
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.unMorph(0, true));
        }
        else
        {
            StartCoroutine(target.unMorph(0, true));
            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
                SparkNetworkView.clientCallRPC(networkView, "unMorph", new object[] { uLink.Network.timeInMillis, true });
        }
        // Pairs with the changeMaxSpeed call in durationEffect, using the same ration.
        target.restoreMaxSpeed(ration);
    }

    /// <summary>
    /// Decides whether another hero may knock this morphed target over. It returns false if that
    /// hero is already morphed or carries a MorphEffect1 (GetComponent also finds subclasses), is
    /// dying, is in a black-man catch, or carries AIFollow.
    /// </summary>
    protected bool CanHitByOther(Hero otherHero)
    {
        if (otherHero.morphView != null)
        {
            return false;
        }
        if (otherHero.GetComponent<MorphEffect1>() != null)
        {
            return false;
        }
        if (otherHero.GetComponent<DieEffect>() != null)
        {
            return false;
        }
        if (otherHero.GetComponent<BlackManCatchingEffect>() != null)
        {
            return false;
        }
        if (otherHero.GetComponent<CatchedByBlackManEffect>() != null)
        {
            return false;
        }
        if (otherHero.GetComponent<AIFollow>() != null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A morph never stacks with any other effect.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        return false;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Morph;
        }
    }
}

/// <summary>
/// Tortoise morph. Its own fields shadow duration, sheepView and prefabName of the base, so this
/// class's prefabName is the one used.
/// </summary>
public class MorphEffect2 : MorphEffect1
{
    float duration;
    GameObject sheepView;
    /// <summary>
    /// True while a fall coroutine runs; it stops further collisions from starting another.
    /// </summary>
    bool pushed = false;

    string prefabName = "Tortoise";
    /// <summary>
    /// Replaces the base init without calling it, so it sets isInited itself; otherwise the removal
    /// guard would skip the unmorph.
    /// </summary>
    public override void init(params object[] ps)
    {
        duration = (float)ps[1];
        target = GetComponent<Hero>();
        duration = target.heroAttr.GetPropDefenceByAddtion(duration, PropType.Morph);
        // A fixed ratio of 0.5 is used instead of ps[2].
        ration = 0.5f;
        Invoke("DestroyMe", duration);
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.morph(prefabName));
        }
        else
        {
            StartCoroutine(target.morph(prefabName));
        	if(!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            	SparkNetworkView.clientCallRPC(networkView, "morph", new object[] { prefabName, uLink.Network.timeInMillis });
        }

        // The PhysicalTrig child is enabled for the morph's lifetime and disabled again in
        // onRemoveEffect.
        cachedTransform.FindChild("PhysicalTrig").gameObject.SetActive(true);

        StartCoroutine(durationEffect());

        isInited = true;
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }

        PlaySound(target);
        PlayHitSound(target);

        // Paired with CamZoomOut in onRemoveEffect.
        CamZommIn();
    }

    protected override void onRemoveEffect()
    {
        if(!isInited) return;
        CamZoomOut();

        cachedTransform.FindChild("PhysicalTrig").gameObject.SetActive(false);
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.unMorph(0, true));
        }
        else
        {
            StartCoroutine(target.unMorph(0, true));
            if (! SparkSingleton<ClientBattleManager>.Instance.IsPVE)
              SparkNetworkView.clientCallRPC(networkView, "unMorph", new object[] { uLink.Network.timeInMillis, true });
        }

        target.restoreMaxSpeed(ration);
        target.HeroGetUp();
    }

    /// <summary>
    /// A hit from another hero starts one fall at a time, filtered by CanHitByOther.
    /// </summary>
    void OnCollideByHero(Hero hero)
    {
        if (!pushed && CanHitByOther(hero))
        {
            pushed = true;
            StartCoroutine(CollideByHeroEffect());
        }
    }

    /// <summary>
    /// Sets fallDown on the morph model's animator and disables control. After one second it clears
    /// the bool, releases pushed and gets the hero up. Without a morph view, only the control part
    /// runs.
    /// </summary>
    IEnumerator CollideByHeroEffect()
    {
        Animator playerAnimator = null;
        if (target.morphView != null)
        {
            playerAnimator = target.morphView.GetComponentInChildren<Animator>();
            animationBroadcaster.SetAnimationBool("ViewHolder", playerAnimator, "fallDown", true);
        }

        Hero hero = GetComponent<Hero>();
        hero.DisableControl();

        yield return new WaitForSeconds(1f);
        if (playerAnimator != null)
        {
            animationBroadcaster.SetAnimationBool("ViewHolder", playerAnimator, "fallDown", false);
        }
        pushed = false;
        hero.HeroGetUp();
    }
}

/// <summary>
/// Penguin morph: like the tortoise, but falls last 0.5 seconds, and landing from the air also
/// triggers a fall.
/// </summary>
public class MorphEffect3 : MorphEffect1
{
    float duration;
    GameObject sheepView;
    bool pushed = false;

    string prefabName = "Penguin";
    bool isOnGround = true;
    public override void init(params object[] ps)
    {
        duration = (float)ps[1];
        target = GetComponent<Hero>();
        duration = target.heroAttr.GetPropDefenceByAddtion(duration, PropType.Morph);
        ration = 0.5f;
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.morph(prefabName));
        }
        else
        {
        	if(!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            	SparkNetworkView.clientCallRPC(networkView, "morph", new object[] { prefabName, uLink.Network.timeInMillis });
            StartCoroutine(target.morph(prefabName));
        }

        StartCoroutine(durationEffect());

        cachedTransform.FindChild("PhysicalTrig").gameObject.SetActive(true);

        isInited = true;
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }

        PlaySound(target);
        PlayHitSound(target);

        CamZommIn();
        Invoke("DestroyMe", duration);
    }

    protected override void onRemoveEffect()
    {
        if(!isInited) return;
        CamZoomOut();

        cachedTransform.FindChild("PhysicalTrig").gameObject.SetActive(false);
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.unMorph(0, true));
        }
        else
        {
            StartCoroutine(target.unMorph(0, true));
            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
              SparkNetworkView.clientCallRPC(networkView, "unMorph", new object[] { uLink.Network.timeInMillis, true });
        }

        target.restoreMaxSpeed(ration);
        target.HeroGetUp();
    }

    void OnCollideByHero(Hero hero)
    {
        if (!pushed && CanHitByOther(hero))
        {
            pushed = true;
            StartCoroutine(CollideByHeroEffect());
        }
    }

    /// <summary>
    /// Keys the broadcaster by the morph view's name, and checks morphView again after the wait
    /// before clearing the bool.
    /// </summary>
    IEnumerator CollideByHeroEffect()
    {
        target.DisableControl();
        Animator playerAnimator = null;
        if (target.morphView != null)
        {
            playerAnimator = target.morphView.GetComponentInChildren<Animator>();
            animationBroadcaster.SetAnimationBool(target.morphView.name, playerAnimator, "fallDown", true);
        }

        yield return new WaitForSeconds(0.5f);
        if (playerAnimator != null && target.morphView != null)
        {
            animationBroadcaster.SetAnimationBool(target.morphView.name, playerAnimator, "fallDown", false);
        }
        pushed = false;
        target.HeroGetUp();
    }

    /// <summary>
    /// Edge detection on ground contact for Player or AI targets: a frame in the air followed by a
    /// grounded frame starts a fall unless one is running. isOnGround starts true, so a target
    /// already standing at init does not fall.
    /// </summary>
    void Update()
    {
        if (target is Player || target is AI)
        {
            if (!isOnGround && target.IsOnGround && !pushed)
            {
                StartCoroutine(CollideByHeroEffect());
            }
            isOnGround = target.IsOnGround;
        }
    }
}

/// <summary>
/// Mummy morph: a fixed ratio of 0.2 plus a jump speed change by JumpSpeedRation, both restored in
/// onRemoveEffect with the same values; it uses no collision trigger.
/// </summary>
public class MorphEffect4 : MorphEffect1
{
    const float JumpSpeedRation = 0.5f;
    float duration;
    string prefabName = "Mummy";
    public override void init(params object[] ps)
    {
        duration = (float)ps[1];
        target = GetComponent<Hero>();
        duration = target.heroAttr.GetPropDefenceByAddtion(duration, PropType.Morph);
        ration = 0.2f;
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.morph(prefabName));
        }
        else
        {
        	if(!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            	SparkNetworkView.clientCallRPC(networkView, "morph", new object[] { prefabName, uLink.Network.timeInMillis });
            StartCoroutine(target.morph(prefabName));
        }

        target.changeJumpSpeed(JumpSpeedRation);

        StartCoroutine(durationEffect());

        isInited = true;
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }

        PlaySound(target);
        PlayHitSound(target);

        CamZommIn();
        Invoke("DestroyMe", duration);
    }

    protected override void onRemoveEffect()
    {
        if(!isInited) return;
        CamZoomOut();

        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.unMorph(0, true));
        }
        else
        {
            StartCoroutine(target.unMorph(0, true));
            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
                SparkNetworkView.clientCallRPC(networkView, "unMorph", new object[] { uLink.Network.timeInMillis, true });
        }

        target.restoreMaxSpeed(ration);
        target.restoreJumpSpeed(JumpSpeedRation);
        target.HeroGetUp();
    }
}

/// <summary>
/// Snowman morph with ratio 0.4 that ends through Disappear instead of an immediate DestroyMe.
/// </summary>
public class MorphEffect5 : MorphEffect1
{
    float duration;
    string prefabName = "SnowMan";
    public override void init(params object[] ps)
    {
        duration = (float)ps[1];
        target = GetComponent<Hero>();
        duration = target.heroAttr.GetPropDefenceByAddtion(duration, PropType.Morph);
        ration = 0.4f;
        // After the adjusted duration, Disappear plays the disappear clip and DestroyMe follows
        // 1.5 seconds later; with a 3-second duration, removal comes at about 4.5 seconds.
        Invoke("Disappear", duration);
        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.morph(prefabName));
        }
        else
        {
        	if(!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            	SparkNetworkView.clientCallRPC(networkView, "morph", new object[] { prefabName, uLink.Network.timeInMillis });
            StartCoroutine(target.morph(prefabName));
        }

        StartCoroutine(durationEffect());

        isInited = true;
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }

        PlaySound(target);
        PlayHitSound(target);

        CamZommIn();
    }

    /// <summary>
    /// Freezes the target so the clip plays in place; onRemoveEffect gives control back.
    /// </summary>
    void Disappear()
    {
        target.CanStand = false;
        target.Controllable = false;
        target.cachedRigidBody2D.velocity = Vector3.zero;
        if (target.morphView != null)
        {
            Animator ani = target.morphView.GetComponentInChildren<Animator>();
            if (ani != null)
            {
                ani.Play("disappear");
            }
        }
        StartCoroutine(disapprear());
    }

    IEnumerator disapprear()
    {
        yield return new WaitForSeconds(1.5f);
        DestroyMe();
    }

    protected override void onRemoveEffect()
    {
        if(!isInited) return;
        CamZoomOut();

        if (SparkNetwork.isServer)
        {
            StartCoroutine(target.unMorph(0, true));
        }
        else
        {
            StartCoroutine(target.unMorph(0, true));
            if (! SparkSingleton<ClientBattleManager>.Instance.IsPVE)
              SparkNetworkView.clientCallRPC(networkView, "unMorph", new object[] { uLink.Network.timeInMillis, true });
        }

        target.Controllable = true;
        target.restoreMaxSpeed(ration);
        target.HeroGetUp();
    }
}

/// <summary>
/// Speed buff that raises max speed by addSpeedRatio and scales the current horizontal velocity by
/// the same factor.
/// </summary>
public class NewRankRecordEffect: PropEffect
{
	const float MAX_X_SPEED = 20f;
    GameObject heroEffect;
    protected Hero owner;
	protected float addSpeedRatio = 0.75f;

	//光环效果
	protected string SpecailTerr = "Client/Character/Effect/SpecailTerr";

    public override void init(params object[] ps)
    {
        owner = GetComponent<Hero>();
        owner.changeMaxSpeed(1 + addSpeedRatio);
		Vector2 velocity = owner.cachedRigidBody2D.velocity;
		// With the default 0.75, vx 8 becomes 14, while vx 16 would become 28 and is capped to
		// MAX_X_SPEED, 20.
		float speed = velocity.x * (1 + addSpeedRatio);
		speed = speed > MAX_X_SPEED ? MAX_X_SPEED : speed;
		owner.cachedRigidBody2D.velocity = new Vector2(speed, velocity.y);

		GameObject terr =  Resources.Load<GameObject>(SpecailTerr).Clone();
		terr.SetPosition(owner.cachedTransform.position);

        if (owner.effectManger != null)
        {
            owner.effectManger.PlaySpecailTerr();
        }

        // The duration comes from ps[0] and defaults to 3 seconds when ps is empty.
        float duration = ps.Length > 0 ? (float)ps[0] : 3;

        if (owner is Player)
        {
            // Only a Player posts the speed-up notification: true here, false on removal.
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnSpeedUpEffectAdded],true);
        }
        Invoke("DestroyMe", duration);
    }

    /// <summary>
    /// Restores max speed with the same 1 + addSpeedRatio and takes itself out of the owner's
    /// CurrentPropEffect list.
    /// </summary>
    protected override void onRemoveEffect()
    {
        owner.restoreMaxSpeed(1 + addSpeedRatio);
        owner.CurrentPropEffect.Remove(this);
        if (owner is Player)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnSpeedUpEffectAdded], false);
        }
    }

    /// <summary>
    /// Coexists with every buff and with the seven listed effect types; any other non-buff effect
    /// is refused.
    /// </summary>
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect.EffectType == PropEffectType.Buff)
        {
            return true;
        }
        if (otherEffect is OctopusEffect1 
            || otherEffect is SlowDownEffect 
            || otherEffect is MagnetEffect1
            || otherEffect is OctopusEffect2
            || otherEffect is OctopusEffect3
            || otherEffect is PushEffect3
            || otherEffect is SpeedUpEffect1)
        {
            return true;
        }
        return false;
    }

    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Buff;
        }
    }

    /// <summary>
    /// Only a second NewRankRecordEffect is refused.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is NewRankRecordEffect)
        {
            return false;
        }
        return true;
    }
}
