/*
 * Ink debuff that lowers a Hero's max speed by a clamped ratio for a duration, shows an ink mask
 * to a Player, runs slow-run visuals, credits the attacker with energy, and undoes these on
 * removal.
 */
using Spark;
using UnityEngine;


//当前减速效果
public class OctopusEffect1 : DebuffEffect
{
    float ration;
    InkMaskMenuLogic maskMenu;
    Hero owner;
    public override void init(params object[] ps)
    {
        base.init(new object[] { });

        float duration = ps.Length > 0 ? (float)ps[1] : 4f;
        ration = (float)ps[2];
        // Clamping keeps the speed factor 1 - ration within 0..1: 0.3 gives 0.7, and 1.5 is
        // clamped to 1, giving 0.
        ration = Mathf.Clamp(ration, 0, 1);
        owner = GetComponent<Hero>();
        if (owner is Player)
        {
            // Only a Player gets the ink overlay; otherwise maskMenu stays null, which
            // onRemoveEffect checks.
            GameObject go = SparkSingleton<UIManager>.Instance.popMenu("InkMask",true);
            maskMenu = go.GetComponent<InkMaskMenuLogic>();
            maskMenu.InitInkMask(duration);
        }

        owner.changeMaxSpeed(1 - ration);
        Invoke("DestroyMe", duration);
        
		Hero attacker = ((AttackSt)ps[0]).owner;
		if (attacker != null)
		{
            attacker.BestUsePropAddEnergy((int)DebuffType);
		}

		if (owner.faceManager != null)
        {
            owner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }

        if (owner.effectManger != null)
        {
            owner.effectManger.PlaySpeedDown();
        }
        owner.animationBroadcaster.SetAnimationBool("ViewHolder", owner.playerAnimator, "isRunSlow", true);
    }

    protected override void onRemoveEffect()
    {
        if(!isInited) return;
        base.onRemoveEffect();
        GetComponent<Hero>().restoreMaxSpeed(1 - ration);

        if (owner.effectManger != null)
        {
            owner.effectManger.StopSpeedDown();
        }
        owner.animationBroadcaster.SetAnimationBool("ViewHolder", owner.playerAnimator, "isRunSlow", false);

        if (maskMenu != null)
        {
            maskMenu.DisapearInk();
        }
    }

    /// <summary>
    /// Only one ink effect at a time.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is OctopusEffect1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Refused together with the listed missile hits and SpeedUpEffect5. The MissileHitEffectBase
    /// test also catches its subclasses, such as MissileMechaHitEffect. Anything else falls through
    /// to the base rule.
    /// </summary>
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect is MissileHitEffectBase
            || otherEffect is MissileHitEffect2
            || otherEffect is MissileHitEffect3
            || otherEffect is MissileHitEffect5
            || otherEffect is SpeedUpEffect5)
        {
            return false;
        }

        return base.canApplyWith(otherEffect);
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Octopus;
        }
    }
}
