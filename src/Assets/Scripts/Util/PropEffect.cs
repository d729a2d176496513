/*
 * Base for effects that live as components on a hero's GameObject. Effect2Comp maps each effect's
 * name string to its component type, and its keys match the type names. Subclasses read their
 * setup from init's arguments and undo themselves in onRemoveEffect. removeEffect is the single
 * exit path, and OnDestroy calls it, so destroying the component also removes the effect from its
 * Hero. canApplyWith and canStackWith let each effect decide how it combines with another.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// PropEffect是道具带来的效果，保存在hero的currentProp里。当持有道具的hero碰到另外一个持有道具的hero的时候，应该触发道具作用切换。由PropEffectTrigger触发
/// </summary>
public abstract class PropEffect : SparkBehaviour
{
    /// <summary>
    /// A repeated key in this initializer would throw when the class is first used, so each new
    /// effect needs a unique name. An effect's name must be listed here to be found by string.
    /// </summary>
    public static Dictionary<string, System.Type> Effect2Comp = new Dictionary<string, System.Type>()
    {
        { "ChansferDoorEffect", typeof(ChansferDoorEffect)},
        { "DieEffect", typeof(DieEffect)},
        { "FinishEffect", typeof(FinishEffect)},
        { "NewRankRecordEffect", typeof(NewRankRecordEffect)},
        { "FlyBubbleEffect", typeof(FlyBubbleEffect)},
        { "PetEffect", typeof(PetEffect)},
        { "HitLessEffect", typeof(HitLessEffect)},
        { "Shield2SpeedUp", typeof(Shield2SpeedUp)},
        { "SlideTrackEffect", typeof(SlideTrackEffect)},
        { "SlideTrunkEffect", typeof(SlideTrunkEffect)},
		{ "JellyFishEffect", typeof(JellyFishEffect)},
		{ "SporeEffect", typeof(SporeEffect)},
        { "StumbleEffect", typeof(StumbleEffect)},
        { "StunEffect", typeof(StunEffect)},
        { "SlowDownEffect", typeof(SlowDownEffect)}, 
        { "SpeedUp2PushEffect", typeof(SpeedUp2PushEffect) }, 
        { "BlackManCatchingEffect", typeof(BlackManCatchingEffect)},
        { "CatchedByBlackManEffect", typeof(CatchedByBlackManEffect)},
        { "BlackManFlyEffect", typeof(BlackManFlyEffect)},
        { "ChansferMoveEffect", typeof(ChansferMoveEffect)},
        { "SpeedUpCommEffect", typeof(SpeedUpCommEffect)},
        { "ShieldEffectBlackMan", typeof(ShieldEffectBlackMan)},
        { "HitLessAfterDebuff", typeof(HitLessAfterDebuff)},
        { "CannonEffect", typeof(CannonEffect)},
        { "SitOnCannonEffect", typeof(SitOnCannonEffect)},
        { "UniqueFlyEffect", typeof(UniqueFlyEffect)},
        { "UniqueRockEffect", typeof(UniqueRockEffect)},
        { "UniqueWaterEffect", typeof(UniqueWaterEffect)},
        { "UniqueFireEffect", typeof(UniqueFireEffect)},
        { "UniqueNWaterEffect", typeof(UniqueNWaterEffect)},
        { "HitBySnowBallQueenEffect", typeof(HitBySnowBallQueenEffect)},
        { "SnowBallEffect", typeof(SnowBallEffect)},
        { "GhostFireEffect", typeof(GhostFireEffect)},
        { "ShieldEffect1", typeof(ShieldEffect1) },
        { "ShieldEffect2", typeof(ShieldEffect2) },
        { "ShieldEffect3", typeof(ShieldEffect3) },
        { "ShieldEffect4", typeof(ShieldEffect4) },
        { "ShieldEffect5", typeof(ShieldEffect5) },
        { "ShieldEffectBreak", typeof(ShieldEffectBreak) }, //护盾破裂
        { "SpeedUpEffect1", typeof(SpeedUpEffect1) },
        { "SpeedUpEffect2", typeof(SpeedUpEffect2) },
        { "SpeedUpEffect3", typeof(SpeedUpEffect3) },
        { "SpeedUpEffect4", typeof(SpeedUpEffect4) },
        { "SpeedUpEffect5", typeof(SpeedUpEffect5) },
        { "MagnetEffect1", typeof(MagnetEffect1) },
        { "MagnetEffect3", typeof(MagnetEffect3) },
        { "MagnetEffect4", typeof(MagnetEffect4) },
        { "MagnetEffect5", typeof(MagnetEffect5) },
        { "MissileHitEffect1", typeof(MissileHitEffect1) },
        { "MissileHitEffect2", typeof(MissileHitEffect2) },
        { "MissileHitEffect3", typeof(MissileHitEffect3) },
        { "MissileHitEffect4", typeof(MissileHitEffect4) },
        { "MissileHitEffect5", typeof(MissileHitEffect5) },
        { "MissileMechaHitEffect", typeof(MissileMechaHitEffect)}, //机甲飞弹的效果(加速)
        { "MissileMechaHitEffect2", typeof(MissileMechaHitEffect2)}, //机甲飞弹的效果
        { "MissileSuperHitEffect", typeof(MissileSuperHitEffect) },
        { "MissileRockEffect", typeof(MissileRockEffect) }, //石头飞弹
        { "Missile4SKillHitEffect", typeof(Missile4SKillHitEffect) },
        { "MissileHitEffectSub1", typeof(MissileHitEffectSub1) },
        { "MissileHitEffectSub2", typeof(MissileHitEffectSub2) },
        { "MissileHitEffectSub3", typeof(MissileHitEffectSub3) },
        { "MissileHitEffectSub4", typeof(MissileHitEffectSub4) },
        { "MissileHitEffectSub5", typeof(MissileHitEffectSub5) },
        { "MorphEffect1", typeof(MorphEffect1) },
        { "MorphEffect2", typeof(MorphEffect2) },
        { "MorphEffect3", typeof(MorphEffect3) },
        { "MorphEffect4", typeof(MorphEffect4) },
        { "MorphEffect5", typeof(MorphEffect5) },
        { "OctopusEffect1", typeof(OctopusEffect1) },
        { "OctopusEffect2", typeof(OctopusEffect2) },
        { "OctopusEffect3", typeof(OctopusEffect3) },
        { "OctopusEffect4", typeof(OctopusEffect4) },
        { "OctopusEffect5", typeof(OctopusEffect5) },
        { "PushEffect1", typeof(PushEffect1) },
        { "PushEffect2", typeof(PushEffect2) },
        { "PushEffect3", typeof(PushEffect3) },
        { "PushEffect4", typeof(PushEffect4) },
        { "PushEffect5", typeof(PushEffect5) },
        {"MonkeySkillEffect2", typeof(MonkeySkillEffect2)},
        {"MonkeySkillEffect3", typeof(MonkeySkillEffect3)},      //猴子被大章鱼抓
        {"ButterflyHitEffect", typeof(ButterflyHitEffect)},      //蝴蝶飞弹的效果
        {"MagicBubbleEffect", typeof(MagicBubbleEffect)},      //魔幻糖果针对大章鱼的吹泡泡技能
        {"MonkeyEffect1", typeof(MonkeyEffect1)},      //香蕉皮的缷免死效果(可免死)

        {"HitByDragon1Effect", typeof(HitByDragon1Effect)}, //冰封大炎龙的技能效果

        {"PumpkinEffect", typeof(PumpkinEffect)}, //南瓜
        {"DragonSkillEffect2", typeof(DragonSkillEffect2)}, //大炎龙的效果
        {"MechaSkillEffect2", typeof(MechaSkillEffect2)}, //机甲技能的效果
    };

    /// <summary>
    /// Set once removal begins. Internal, so code elsewhere in the assembly can read or set it.
    /// </summary>
    internal bool removed = false;
    /// <summary>
    /// Each subclass returns its own category.
    /// </summary>
    public abstract PropEffectType EffectType { get; }

    /// <summary>
    /// What ps holds depends on the subclass. DragonSkillEffect2 reads ps[0] as an AttackSt, while
    /// MonkeySkillEffect2 and MonkeySkillEffect3 read it as the owning Hero.
    /// </summary>
    public abstract void init(params object[] ps);
    
    /// <summary>
    /// Called once by removeEffect, before the Hero drops the effect, so subclass cleanup still
    /// sees the hero's state.
    /// </summary>
    protected abstract void onRemoveEffect();

    /// <summary>
    /// Decides whether this effect may take hold when otherEffect is present.
    /// </summary>
    public abstract bool canApplyWith(PropEffect otherEffect);
    /// <summary>
    /// Decides whether this effect may sit alongside otherEffect.
    /// </summary>
    public abstract bool canStackWith(PropEffect otherEffect);
    
    public void removeEffect()
    {
        // The flag is set before the cleanup runs, so a second call does nothing. That includes
        // the call from OnDestroy if removal destroys this component.
        if (!removed)
        {
            removed = true;
            onRemoveEffect();
            // The Hero is looked up on this GameObject, so the effect must be added to the hero's
            // own object.
            GetComponent<Hero>().removePropEffect(this);
        }
    }

    void OnDestroy()
    {
        // Covers removal by destruction, so onRemoveEffect and the Hero's list stay in step either
        // way.
        removeEffect();
    }

    /// <summary> 当前的效果是否受到护盾保护 </summary>
    public bool isProtectedByShield
    {
        // True only while a ShieldEffect1 component is on this same GameObject.
        get { return GetComponent<ShieldEffect1>() != null; }
    }
}
