/*
 * Handles a missile prop hitting a hero: instead of vanishing on impact, the missile stops and
 * becomes a solid physics body on the Prop layer, applies a timed hit effect, then plays a release
 * animation and destroys itself. explodeEffect drives the sequence. It clears the target's aim,
 * may hand off to reflection, derives the duration from the hero's defence, and starts explode.
 * HitHero then schedules DelayDestroy, which relays the same delay over the network before
 * waiting.
 */
using UnityEngine;
using System.Collections;

public class ExplodeEffect3 : ExplodeEffect1
{
    /// <summary>
    /// Seconds the hit effect lasts, set from the hero's defence against missileAttackValue and
    /// reused by HitHero as the destroy delay; it keeps its previous value when hero is null.
    /// </summary>
    float duration;
    public Animator missileAnim;
    public GameObject tail;
    public GameObject smallCamera;

    protected override void explodeEffect(Hero hero)
    {
        Player target = track.missileTarget as Player;
        if (target != null)
        {
            target.RemoveMissileAim();
        }

        // When MissileReflect returns true, none of the steps below run, so there is no explosion
        // and no hit effect.
        if (MissileReflect(hero))
            return;

        if (hero != null)
        {
            duration = hero.heroAttr.GetPropDefenceByAddtion(missileAttackValue, PropType.Missile);
        }
        StartCoroutine(explode());

        if (hero != null)
        {
            if (hero.networkView.isOwner)
            {
                track.TargetHit();
            }
            this.PostEvent(EVENT_MISSILE_HIT, EVENT_MISSILE_HIT, new ConditionType105.PropInfo(track.missileOwner, hero, 3));

            if (string.IsNullOrEmpty(HitEffect))
                HitEffect = "MissileHitEffect3";
            AttackSt attack = new AttackSt(StaAttackValue, attValueRation, track.missileOwner);
            PropEffect effect = hero.setPropEffect(HitEffect, attack, duration, this);

            HitHero(effect);
            PlaySound(hero);

            base.PlaySound(hero);
        }
    }

    void HitHero(PropEffect effect)
    {
        // With no effect applied the missile is removed at once; otherwise it stays for the
        // effect's duration.
        if (effect == null)
        {
            StartCoroutine(DelayDestroy(0.0f));
        }
        else
        {
            StartCoroutine(DelayDestroy(duration));
        }
    }

    [uLink.RPC]
    public IEnumerator DelayDestroy(float time)
    {
        if (SparkNetwork.isServer)
        {
            networkView.serverCallRPC("DelayDestroy", uLink.RPCMode.Others, time);
        }
        else
        {
            if (track.missileTarget.networkView.isOwner)
                networkView.clientCallRPC("DelayDestroy", time);
        }

        // Example: time 3 waits 2.5 s, plays "release", then waits 1 s more, so the missile goes
        // 3.5 s after the call; a time of 0.5 or less destroys it immediately.
        if (time > 0.5)
        {
            yield return new WaitForSeconds(time - 0.5f);
            if (missileAnim != null)
            {
                missileAnim.Play("release");
            }
            yield return new WaitForSeconds(1);
        }
        DestroyMissile();
    }

    protected override IEnumerator explode()
    {
        cachedRigidBody2D.velocity = Vector3.zero;

        if (missileAnim != null)
        {
            missileAnim.Play("stay");
        }

        if (tail != null)
        {
            tail.SetActive(false);
        }

        if (smallCamera != null)
        {
            smallCamera.SetActive(false);
        }

        track.Explode();
        cachedTransform.rotation = Quaternion.identity;
        cachedRigidBody2D.isKinematic = false;
        cachedRigidBody2D.fixedAngle = true;
        cachedGameObject.layer = LayerMask.NameToLayer("Prop");
        GetComponent<BoxCollider2D>().isTrigger = false;
        yield return null;
    }
}
