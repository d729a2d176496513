/*
 * Applies a magnet pull or push to the hero it is attached to. init reads the force from ps[1]. A
 * black-man target only gets a one-second DestroyMe. Otherwise the force is scaled by the target's
 * magnet defence and AddForce spawns a spring object offset sideways by the force, joined to the
 * target's body. It then plays the back or forward animation, face and sound, and ends after one
 * second. The spring object is destroyed after 0.5 seconds, and removal restores standing and the
 * run animation. Subclasses reuse target, AddForce and PlayAnim.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 吸铁石发动效果。
/// </summary>
public class MagnetEffect1 : DebuffEffect
{
    /// <summary>
    /// Protected so subclasses can set and use the same target.
    /// </summary>
    protected Hero target;
    private GameObject springForce;
    public override void init(params object[] ps)
    {
        base.init();
        // ps[1] must be a boxed float. This class does not read ps[0].
        float force = (float)ps[1];

        target = this.GetComponent<Hero>();

        // Returns before any force, animation or sound, but still ends after one second.
        if (target.IsBlackMan)
        {
            Invoke("DestroyMe", 1);
            return;
        }

        // The force is adjusted by the target's magnet defence before it is used anywhere else.
        force = target.heroAttr.GetPropDefenceByAddtion(force, PropType.Magnet);
        AddForce(force);
        PlayAnim(force);
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }
        PlaySound(target);
        
        Invoke("DestroyMe", 1);
    }

    protected void PlayAnim(float force)
    {
        target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "canStand", false);
        // A negative force means the target is pushed back, a positive one pulls it forward.
        if (force < 0)
        {
            target.animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "MagnetBack");
        }
        else
        {
            target.animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "MagnetForward");
        }
    }

    private void PlaySound(Hero target)
    {
        if (target is Player )
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.magnet);
        }
    }

    protected virtual void AddForce(float force)
    {
        springForce = Resources.Load<GameObject>("Client/Props/Magnet/magnetForce").Clone();
        if (force < 0)
        {
            // Pushes are stretched. For example, a force of -2 becomes -3.2, placing the anchor
            // 3.2 units to the left.
            force *= 1.6f;
        }
        springForce.transform.position = target.transform.position + new Vector3(force, 0, 0);
        MagnetForce forceScript = springForce.GetComponent<MagnetForce>();
        forceScript.targetHero = target;
        // Direction is the sign of the final force: -1 for back, 1 for forward.
        forceScript.direction = force < 0 ? -1 : 1;
        SpringJoint2D sprint = springForce.GetComponent<SpringJoint2D>();
        // Joins the target's rigidbody to the anchor, so the spring drags the hero toward it.
        sprint.connectedBody = target.cachedRigidBody2D;

        // The spring acts for only 0.5 seconds of the one-second effect.
        StartCoroutine(destroySprint());

    }

    /// <summary>
    /// 销毁作用力
    /// </summary>
    /// <returns></returns>
    IEnumerator destroySprint()
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(springForce);
    }

    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        base.onRemoveEffect();
        target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "canStand", true);
        target.animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run");
        Destroy(springForce);
    }

    /// <summary>
    /// Refuses new Missile debuffs, OctopusEffect5 and PushEffect4. Everything else is left to the
    /// base rule.
    /// </summary>
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect.EffectType == PropEffectType.Debuff)
        {
            DebuffEffect otherDebuff = (DebuffEffect)otherEffect;
            if (otherDebuff.DebuffType == DebuffEffectType.Missile)
            {
                return false;
            }
            if (otherDebuff is OctopusEffect5)
            {
                return false;
            }
            if (otherDebuff is PushEffect4)
            {
                return false;
            }
        }
        return base.canApplyWith(otherEffect);
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        // The is check also matches subclasses such as MagnetEffect3, 4 and 5, so magnets never
        // stack with one another.
        if (otherEffect is MagnetEffect1 || otherEffect is OctopusEffect3 || otherEffect is PushEffect3)
        {
            return false;
        }
        return true;
    }

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.Magnet; }
    }
}
