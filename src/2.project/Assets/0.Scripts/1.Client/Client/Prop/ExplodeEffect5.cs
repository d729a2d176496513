/*
 * A missile variant with ExplodeEffect1's hit flow, posting kind 5 and defaulting to
 * MissileHitEffect5, with the duration scaled by the hero's missile defence as in the base. Its
 * explode stops the body, hides the view and tail at once and shows the explosion child.
 */
using UnityEngine;
using System.Collections;

public class ExplodeEffect5 : ExplodeEffect1
{
    protected override void explodeEffect(Hero hero)
    {
        Player target = track.missileTarget as Player;
        if (target != null)
        {
            target.RemoveMissileAim();
        }

        if (MissileReflect(hero))
            return;

        if (hero != null && hero.networkView.isOwner)
        {
            track.TargetHit();
        }
        StartCoroutine(explode());
        if (hero != null)
        {
            this.PostEvent(EVENT_MISSILE_HIT, EVENT_MISSILE_HIT, new ConditionType105.PropInfo(track.missileOwner, hero, 5));
            if (string.IsNullOrEmpty(HitEffect))
                HitEffect = "MissileHitEffect5";
            AttackSt attack = new AttackSt(StaAttackValue, attValueRation, track.missileOwner);
            float time = hero.heroAttr.GetPropDefenceByAddtion(missileAttackValue, PropType.Missile);
            hero.setPropEffect(HitEffect, attack, time);

            PlaySound(hero);
        }
    }

    /// <summary>
    /// The missile is removed 0.5 seconds after impact, half the base delay, and the tail is hidden
    /// before the wait rather than after.
    /// </summary>
    protected override IEnumerator explode()
    {
        cachedRigidBody2D.velocity = Vector3.zero;

        GameObject view = cachedGameObject.FindChild("view");
        GameObject tail = cachedGameObject.FindChild("tail");
        GameObject effect = cachedGameObject.FindChild("explode");
        if (view != null)
        {
            view.SetActive(false);
        }
        if (tail != null)
        {
            tail.SetActive(false);
        }
        if (effect != null)
        {
            effect.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        DestroyMissile();
    }
}
