/*
 * Extends OctopusEffect3 for a robot hit, and clients also spawn a hit effect at the hero. When
 * the base reports a ground contact after ground checking has begun, the hero loses control and
 * standing and plays Stun for one second before the effect removes itself. Removal zooms the
 * camera out, restores standing and destroys the hit effect.
 */
using System.Collections;
using UnityEngine;

public class PushEffect3 : OctopusEffect3
{
    private GameObject effect;
    private string effectName = "Client/Props/PropEffect/robotAttackEffect";

    public PushEffect3()
        : base()
    {
    }

    public override void init(params object[] ps)
    {
        base.init(ps);

        //生成受击特效
        if (!SparkNetwork.isServer)
        {
            effect = Resources.Load<GameObject>(effectName).Clone();
            effect.SetPosition(target.cachedTransform.position);
        }
    }

    protected override void OnStepGround()
    {
        // Ground contacts that arrive before startCheckGround is set are ignored.
        if (!startCheckGround) { return; }

        StartCoroutine(Stumbled());
    }

    IEnumerator Stumbled()
    {
        target.Controllable = false;
        target.CanStand = false;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "Stun", false);
        yield return new WaitForSeconds(1.0f);
        DestroyMe();
    }

    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
        CamZoomOut();
        target.CanStand = true;
        Destroy(effect);
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Robot;
        }
    }
}
