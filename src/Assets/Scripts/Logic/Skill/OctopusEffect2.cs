/*
 * Holds the hit hero in place and, for the local Player only, covers the screen with ink; ps[0] is
 * the AttackSt, ps[1] the ink duration (default 2 s) and ps[2] the hold time (default 1 s).
 */
using Spark;
using UnityEngine;

//章鱼2: 被章鱼缠住 holdTime 秒不能动, 墨汁遮住视线 duration 秒
public class OctopusEffect2 : DebuffEffect
{
    InkMaskMenuLogic maskMenu;
    Hero target;
    /// <summary>
    /// Guards Release so the hold ends only once, whether the timer or the removal comes first.
    /// </summary>
    bool holding = false;

    public override void init(params object[] ps)
    {
        base.init(new object[] { });

        float duration = ps.Length > 1 ? (float)ps[1] : 2f;
        float holdTime = ps.Length > 2 ? (float)ps[2] : 1f;
        target = GetComponent<Hero>();
        if (target is Player)
        {
            GameObject go = SparkSingleton<UIManager>.Instance.popMenu("InkMask", true);
            maskMenu = go.GetComponent<InkMaskMenuLogic>();
            maskMenu.InitInkMask(duration);
        }

        holding = true;
        target.Controllable = false;
        target.CanStand = false;
        target.cachedRigidBody2D.velocity = Vector2.zero;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "hit", false);
        Invoke("Release", holdTime);
        // The effect lives until both the ink and the hold are over: duration 2 with holdTime 3
        // destroys it after 3 s.
        Invoke("DestroyMe", Mathf.Max(duration, holdTime));

        Hero attacker = ((AttackSt)ps[0]).owner;
        if (attacker != null)
        {
            // The attacker's energy reward is chosen by this effect's debuff type.
            attacker.BestUsePropAddEnergy((int)DebuffType);
        }

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }
    }

    void Release()
    {
        if (!holding) return;
        holding = false;
        target.CanStand = true;
        target.Controllable = true;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
    }

    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        base.onRemoveEffect();
        // This frees the hero when removal comes before the hold timer; once the timer has run,
        // the holding flag makes the call do nothing.
        Release();

        if (maskMenu != null)
        {
            maskMenu.DisapearInk();
        }
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is OctopusEffect2)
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
