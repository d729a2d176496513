/*
 * Stumble debuff. init takes control away, plays "stumbled" one frame later and schedules
 * DestroyMe after 1.3 seconds. onRemoveEffect gives control back and plays "run". Meanwhile
 * FixedUpdate eases forward speed down to zero.
 */
using UnityEngine;
using System.Collections;

public class MonkeySkillEffect2 : DebuffEffect
{
    protected Hero target;
    private float duration = 1.3f;
    private float iniVec;
    private float t = 0;

    public override void init (params object[] ps)
	{
		base.init();
        Hero owner = (Hero)ps[0];
        target = GetComponent<Hero>();
        target.Controllable = false;
        target.SetHeroStand(false);
        StartCoroutine(playAnimation());
        Invoke("DestroyMe", duration);
        iniVec = target.cachedRigidBody2D.velocity.x;
        target.PostPropEffectManual(this, false, false, owner);
    }

    IEnumerator playAnimation()
    {
        // Waits one frame so the animation plays after the same-frame setup in init.
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "stumbled", false);
    }

    void FixedUpdate()
    {
        if(target.cachedRigidBody2D.velocity.x > 0)
        {
            t += Time.fixedDeltaTime;
            // Lerp clamps duration - t to [0, 1]. Example with iniVec 6: until t reaches 0.3 s the
            // speed stays 6. At t 0.8 it is 3, and at t 1.3 it is 0. This only runs while x
            // velocity is positive.
            target.cachedRigidBody2D.velocity = new Vector2(Mathf.Lerp(0, iniVec, duration - t), target.cachedRigidBody2D.velocity.y);
        }
    }

    protected override void onRemoveEffect()
    {
		// Without init, target is null, so the restore steps below are skipped.
		if (!isInited)
		{
			return;
		}
		base.onRemoveEffect();
        //取消动画
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
        target.Controllable = true;
        target.SetHeroStand(true);
	}

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.PetSkill; }
    }
}
