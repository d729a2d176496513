/*
 * A slowing missile with ExplodeEffect1's hit flow: it clears the aim mark, tries a reflect,
 * reports the hit and posts EVENT_MISSILE_HIT with kind 2. Besides the damage, setPropEffect
 * receives a slow built from the inspector SpeedDown. Its explode hides the view and tail at once,
 * shows the explosion child and destroys the missile after half a second.
 */
using UnityEngine;
using System.Collections;

public class ExplodeEffect2 : ExplodeEffect1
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
            this.PostEvent(EVENT_MISSILE_HIT, EVENT_MISSILE_HIT, new ConditionType105.PropInfo(track.missileOwner, hero, 2));
            float time = hero.heroAttr.GetPropDefenceByAddtion(missileAttackValue, PropType.Missile);

            // A new SpeedDownSt is filled from the configured SpeedDown duration and ratio and
            // handed to the hit effect, which defaults to MissileHitEffect2.
            SpeedDownSt speedDown = new SpeedDownSt();
            speedDown.duration = SpeedDown.duration;
            speedDown.ration = SpeedDown.ration;

            AttackSt attack = new AttackSt(StaAttackValue, attValueRation, track.missileOwner);
            if (string.IsNullOrEmpty(HitEffect))
                HitEffect = "MissileHitEffect2";
            hero.setPropEffect(HitEffect, attack, time, speedDown);
            PlaySound(hero);
        }
    }

    /// <summary>
    /// Unlike the base, view and tail are hidden together before the wait, and the wait is 0.5
    /// seconds instead of 1.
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
