/*
 * Debuff components applied to a Hero hit by a missile. MissileHitEffectBase stops the target from
 * grabbing, standing and being controlled, plays the hit animation and smoke, and schedules
 * DestroyMe after a duration; onRemoveEffect restores those flags. Its subclasses change only the
 * reported DebuffType. MissileSuperHitEffect is a stronger hold: it pins the rigidbody, spawns a
 * networked restraint object and drains a quarter of max energy. On removal it breaks or fades the
 * restraint, depending on whether another debuff reached the target meanwhile. Both read the
 * attack data from ps[0] and the duration from ps[1].
 */
using System.Collections;
using UnityEngine;
using Spark;

public class MissileHitEffectBase : DebuffEffect
{
    //追踪导弹击中效果
    //禁止抓取，禁止站立
    private float duration;
    private Hero target;
    private bool isBestUseMissile = false;//是否火箭加速

	public float attValueRation = 1f;

    /// <summary>
    /// ps[0] must be an AttackSt and ps[1] a float; the base class is initialised with an empty
    /// array rather than with ps.
    /// </summary>
    public override void init(params object[] ps)
    {
        base.init(new object[] { });
        duration = (float)ps[1];
        // Only negative durations are replaced, so -1 becomes 0.5 seconds, while 0 stays 0 and
        // removal is invoked with no delay.
        duration = duration < 0 ? 0.5f : duration;
        target = GetComponent<Hero>();
        target.CanGrab = false;
        target.CanStand = false;
        target.Controllable = false;
        // The coroutine delays the animation request by one frame; the three flags above are
        // already set by then.
        StartCoroutine(playAnimation());
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }
        if (target.effectManger != null)
        {
            target.effectManger.PlayHitSmoke();
        }
        Invoke("DestroyMe", duration);

        Hero attacker = ((AttackSt)ps[0]).owner;
        // isBestUseMissile is set only by canStackWith, so the bonus is paid only if canStackWith
        // saw a SpeedUpEffect1 before this init ran; the cast uses the overridden DebuffType, so
        // subclasses pass None or PetSkill instead.
        if (attacker != null && isBestUseMissile)
        {
            attacker.BestUsePropAddEnergy((int)DebuffType);
        }
    }

    IEnumerator playAnimation()
    {
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "RocketHit", false);
	}

    protected override void onRemoveEffect()
    {
        // Skips removal when isInited is false, so the target fields below are not touched.
        if(!isInited) return;
        base.onRemoveEffect();

		target.CanStand = true;
		target.Controllable = true;
		target.CanGrab = true;
		// Puts the run clip back in place of RocketHit.
		animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
		if (target.effectManger != null)
		{
			target.effectManger.StopHitSmoke();
		}
    }

    /// <summary>
    /// Besides deferring the stack decision to the base class, this records whether a
    /// SpeedUpEffect1 is present; the flag is only ever set to true here.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is SpeedUpEffect1)
        {
            isBestUseMissile = true;
        }
        return base.canStackWith(otherEffect);
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Missile;
        }
    }
}

/// <summary>
/// Same hit behaviour as the base, but reported as DebuffType.None, which is also the value passed
/// to the attacker's energy bonus.
/// </summary>
public class MissileHitEffectSub1 : MissileHitEffectBase
{
    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}

/// <summary>
/// Like the three classes that follow, this only overrides the reported type with DebuffType.None.
/// </summary>
public class MissileHitEffectSub2 : MissileHitEffect2
{
    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}

public class MissileHitEffectSub3 : MissileHitEffect3
{
    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}

public class MissileHitEffectSub4 : MissileHitEffect4
{
    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}

public class MissileHitEffectSub5 : MissileHitEffect5
{
    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}

//机器怪物的导弹效果
public class MissileMechaHitEffect : MissileHitEffectBase
{
    /// <summary>
    /// Runs the base hit unchanged; the class differs only by reporting PetSkill.
    /// </summary>
    public override void init(params object[] ps)
    {
        base.init(ps);
        Hero attacker = ((AttackSt)ps[0]).owner;
        Hero defender = GetComponent<Hero>();
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.PetSkill;
        }
    }

}

public class MissileMechaHitEffect2 : MissileHitEffect2
{
    public override void init(params object[] ps)
    {
        base.init(ps);
        Hero attacker = ((AttackSt)ps[0]).owner;
        Hero defender = GetComponent<Hero>();
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.PetSkill;
        }
    }
}

//终极
public class MissileSuperHitEffect : DebuffEffect
{
    private Hero target;

    GameObject restrictGo;
	GameObject stealEnegyGo;
    UniqueSuper super;

    /// <summary>
    /// Network id of the restraint object. It is assigned only on the server, so on clients it
    /// stays -1 when passed to BreakRestrict or DisappearRestrict.
    /// </summary>
    int restrictGoId = -1;

    public Hero attacker;

    /// <summary>
    /// Set when a debuff is added to the target during the hold; at removal it selects
    /// BreakRestrict over DisappearRestrict.
    /// </summary>
    bool isBreaked = false;
    /// <summary>
    /// Unlike the base missile effect, the duration from ps[1] is used without clamping.
    /// </summary>
    public override void init(params object[] ps)
    {
        base.init(new object[] { });
        float duration = (float)ps[1];
        target = GetComponent<Hero>();

        AttackSt attackSt = (AttackSt)ps[0];
        attacker = attackSt.owner;
        InitEffect();
        // Listens to prop-effect additions for the whole hold, so that OnPropEffectAdd can mark it
        // as broken.
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPropEffectAdd");
        Invoke("DestroyMe", duration);
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }
    }

    /// <summary>
    /// Only debuffs whose notification sender is this target count; buffs and effects on other
    /// heroes are ignored.
    /// </summary>
    private void OnPropEffectAdd(Notification e)
    {
        EvtPropEffectAddData eventData = (EvtPropEffectAddData)e.data;
        Hero sendHero = (Hero)e.sender;
        if (eventData.addEffect.EffectType == PropEffectType.Debuff)
        {
            if (sendHero == target)
            {
                isBreaked = true;
            }
        }
    }

    private void InitEffect()
    {

        target.RestrictHeroState(true);

        const string CLIENT_PREFBA_NAME = "Client/Props/super_unique";
        const string SERVER_PREFBA_NAME = "Server/Props/super_unique";
        // The server clones the client prefab under the target's ShieldHolder and separately asks
        // the server battle manager to instantiate it for clients, keeping the returned id. A
        // client instantiates through RMDEMO_Client with both prefab names.
        if (SparkNetwork.isServer)
        {
            restrictGo = Resources.Load<GameObject>(CLIENT_PREFBA_NAME).Clone();
            restrictGo.setParent(target.currentView.ShieldHolder);
            restrictGo.transform.localPosition = Vector3.zero;

            restrictGoId = target.battleManager.serverBattleManger.ServerInstantiatePrefab(CLIENT_PREFBA_NAME, Vector3.zero, networkView.viewID, 1);
        }
        else
        {
            restrictGo = RMDEMO_Client.Instance.prefabInstantiate(CLIENT_PREFBA_NAME, SERVER_PREFBA_NAME, Vector3.zero, networkView.viewID, target.currentView.ShieldHolder, 1);
        }

        // Both branches leave restrictGo set, and its UniqueSuper component plays the removal
        // visuals.
        super = restrictGo.GetComponent<UniqueSuper>();

        target.CanStand = false;
        target.CanUseItem = false;
        target.Controllable = false;
        target.CanMountPet = false;
        // Velocity is zeroed before the switch to kinematic, so the hero stays where it was hit.
        target.cachedRigidBody2D.velocity = Vector2.zero;
        target.cachedRigidBody2D.isKinematic = true;

        StealEnegy();
    }

    private void StealEnegy()
    {
        // Removes a quarter of max energy: with maxEnergy 100 and Energy 60, the result is 35.
        target.Energy -= target.maxEnergy * 0.25f;
    }

    /// <summary>
    /// Zeros velocity on every physics step while kinematic, so anything that sets a velocity
    /// during the hold does not move the target.
    /// </summary>
    void FixedUpdate()
    {
        if (target.cachedRigidBody2D.isKinematic)
        {
            target.cachedRigidBody2D.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Undoes InitEffect: it lifts the state restriction, breaks or fades the restraint, then
    /// restores the rigidbody and the permissions.
    /// </summary>
    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        target.RestrictHeroState(false);
        if (isBreaked)
        {
            super.BreakRestrict(target, restrictGoId);
        }
        else
        {
            super.DisappearRestrict(target, restrictGoId);
        }

        target.cachedRigidBody2D.isKinematic = false;
        target.CanStand = true;
        target.CanUseItem = true;
        target.Controllable = true;
        target.CanMountPet = true;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Unique;
        }
    }

    /// <summary>
    /// Refuses the seven listed effect types and any hero riding a Bird1. The mount check uses
    /// GetComponent&lt;Hero&gt;() rather than target, which is only assigned in init.
    /// </summary>
    public override bool canApplyWith(PropEffect otherEffect)
    {
        //不能超级定身
        if (otherEffect is DieEffect)
        {
            return false;
        }
        if (otherEffect is FinishEffect)
        {
            return false;
        }
        if (otherEffect is UniqueFlyEffect)
        {
            return false;
        }
        if (otherEffect is ChansferDoorEffect)
        {
            return false;
        }
        if (otherEffect is BlackManCatchingEffect)
        {
            return false;
        }
        if (otherEffect is CatchedByBlackManEffect)
        {
            return false;
        }
        if (otherEffect is UniqueNWaterEffect)
        {
            return false;
        }
        if (GetComponent<Hero>().mountCom is Bird1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A second super hit never stacks on one already present; any other effect may.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is MissileSuperHitEffect)
        {
            return false;
        }
        return true;
    }
}
