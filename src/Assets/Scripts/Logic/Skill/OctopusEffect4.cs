/*
 * Slows the hero while it is in the octopus gas; it sets no timer of its own, so it lasts until
 * something removes it.
 */
using UnityEngine;

//章鱼4: 毒气里减速 ration, 离开毒气或毒气消失时结束 (Octopus4Skill)
public class OctopusEffect4 : DebuffEffect
{
    float ration;
    Hero target;

    public override void init(params object[] ps)
    {
        base.init(new object[] { });

        ration = ps.Length > 1 ? (float)ps[1] : 0f;
        // Clamping keeps the speed factor 1 - ration between 0 and 1: ration 0.3 gives 0.7, and
        // the default 0 leaves speed unchanged while the slow animation still plays.
        ration = Mathf.Clamp(ration, 0, 1);
        target = GetComponent<Hero>();
        target.changeMaxSpeed(1 - ration);

        Hero attacker = ((AttackSt)ps[0]).owner;
        if (attacker != null)
        {
            attacker.BestUsePropAddEnergy((int)DebuffType);
        }

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }

        if (target.effectManger != null)
        {
            target.effectManger.PlaySpeedDown();
        }
        target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "isRunSlow", true);
    }

    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        base.onRemoveEffect();
        // This restores with the same factor that init applied, so ration must not change while
        // the effect is on.
        target.restoreMaxSpeed(1 - ration);

        if (target.effectManger != null)
        {
            target.effectManger.StopSpeedDown();
        }
        target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "isRunSlow", false);
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        // Only the type is checked, not the ration, so a weaker or stronger gas slow is refused
        // the same way.
        if (otherEffect is OctopusEffect4)
        {
            return false;
        }
        return true;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Octopus;
        }
    }
}
