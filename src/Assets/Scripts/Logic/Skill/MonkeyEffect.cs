/*
 * Pet-skill debuff that knocks a Hero upward with velocity (0, 12), plays a stumble animation one
 * frame later, and removes control and standing. On clients it also spawns a hit effect at the
 * hero. onRemoveEffect reverses these after the duration.
 */
using System;
using System.Collections;
using Spark;
using UnityEngine;

public class MonkeyEffect1 : DebuffEffect
{
    GameObject effect;
    Hero target;
    string effectName = "Client/Pet/effect/attackEffect";

    public override void init(params object[] ps)
    {
        base.init(ps);
        // The duration defaults to 1 second when ps has no second element.
        float duration = ps.Length > 1 ? (float)ps[1] : 1;
        Invoke("DestroyMe", duration);

        target = GetComponent<Hero>();
        StartCoroutine(playAnimation());
        target.Controllable = false;
        target.CanStand = false;
        target.cachedRigidBody2D.velocity = new Vector2(0, 12);

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }

        // The visual is created only on clients, so effect stays null on the server.
        if (!SparkNetwork.isServer)
        {
            effect = Resources.Load<GameObject>(effectName).Clone();
            effect.SetPosition(target.cachedTransform.position);
        }
    }

    IEnumerator playAnimation()
    {
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "stumbled2", false);
    }

    protected override void onRemoveEffect()
    {
        if(!isInited) return;
        base.onRemoveEffect();
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
        target.CanStand = true;
        target.Controllable = true;
        GameObject.Destroy(effect);
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.PetSkill;
        }
    }
}
