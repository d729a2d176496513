/*
 * Knocks the hero down after a robot weapon hit. init takes away grabbing, standing and control,
 * plays RocketHit one frame later and schedules DestroyMe. It then credits the attacker with
 * energy, sets a surprised face and, on clients only, spawns a hit effect at the hero's position.
 * Removal, once isInited is set, destroys that effect, calls HeroGetUp and plays GetUp.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 机器人的武器，使角色摔倒
/// </summary>
public class PushEffect2 : DebuffEffect
{
    private Hero target;
    private GameObject effect;
    private string effectName = "Client/Pet/effect/attackEffect";

    public PushEffect2()
        : base()
    { }

    public override void init(params object[] ps)
    {
        base.init();

        // The duration defaults to 1 s when only the AttackSt is passed; for example, ps =
        // {attack, 2.5f} keeps the hero down for 2.5 s. ps[1] must be a boxed float.
        float time = ps.Length > 1 ? (float)ps[1] : 1.0f;
        target = GetComponent<Hero>();

        target.CanGrab = false;
        target.CanStand = false;
        target.Controllable = false;

        StartCoroutine(playAnimation());

        Invoke("DestroyMe", time);

        Hero sender = ((AttackSt)ps[0]).owner;
        if (sender != null)
        {
            sender.BestUsePropAddEnergy((int)DebuffType);
        }

        //脸部效果通知
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }

        //生成特效
        if (!SparkNetwork.isServer)
        {
            effect = Resources.Load<GameObject>(effectName).Clone();
            effect.SetPosition(target.cachedTransform.position);
        }
    }

    IEnumerator playAnimation()
    {
        // Delays the RocketHit animation by one frame after init has run.
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "RocketHit", false);

    }

    protected override void onRemoveEffect()
    {
        if (!isInited)
        {
            return;
        }
        base.onRemoveEffect();
        Destroy(effect);
        // Getting up is handled by HeroGetUp plus the GetUp animation.
        target.HeroGetUp();
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "GetUp", false);
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Robot;
        }
    }
}
