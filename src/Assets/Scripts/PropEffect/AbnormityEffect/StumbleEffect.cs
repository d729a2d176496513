/*
 * Provides the base stumble. init takes away control and standing, plays stumbled one frame later
 * and schedules DestroyMe after ps[1] seconds, or 1 s by default. Removal, only once isInited is
 * set, plays run and gives standing and control back. PushEffect1 builds on it.
 */
using System.Collections;
using UnityEngine;

public class StumbleEffect : DebuffEffect
{
    protected Hero target;

    public StumbleEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        base.init();

        // ps[1], if present, must be a boxed float; a boxed int there would fail the unboxing
        // cast.
        float time = ps.Length > 1 ? (float)ps[1] : 1.0f;
        target = GetComponent<Hero>();
        target.Controllable = false;
        target.CanStand = false;
        StartCoroutine(playAnimation());

        Invoke("DestroyMe", time);
    }

    IEnumerator playAnimation()
    {
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "stumbled", false);

    }

    protected override void onRemoveEffect()
    {
        if (!isInited)
        {
            return;
        }
        base.onRemoveEffect();
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
        target.CanStand = true;
        target.Controllable = true;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}
