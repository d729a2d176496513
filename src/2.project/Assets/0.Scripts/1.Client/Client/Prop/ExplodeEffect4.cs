/*
 * A missile whose explosion also spawns an area attack. Besides the usual single-target hit with
 * kind 4 and MissileHitEffect4, explode clones the ExplodeSkill prefab at the missile's position
 * and passes it this missile's StaAttackValue and owner. Unlike the other variants, explode starts
 * before TargetHit is reported. The missile is destroyed half a second later, while the spawned
 * ExplodeSkill4 removes itself on its own timer.
 */
using UnityEngine;
using System.Collections;

public class ExplodeEffect4 : ExplodeEffect1
{
    Hero owner;
    public GameObject ExplodeSkill;

    protected override void explodeEffect(Hero hero)
    {
        Player target = track.missileTarget as Player;
        if (target != null)
        {
            target.RemoveMissileAim();
        }

        if (MissileReflect(hero))
            return;

        StartCoroutine(explode(hero));

        if (hero != null && hero.networkView.isOwner)
        {
            track.TargetHit();
        }
        if (hero != null)
        {
            this.PostEvent(EVENT_MISSILE_HIT, EVENT_MISSILE_HIT, new ConditionType105.PropInfo(track.missileOwner, hero, 4));
            float time = hero.heroAttr.GetPropDefenceByAddtion(missileAttackValue, PropType.Missile);
            if (string.IsNullOrEmpty(HitEffect))
                HitEffect = "MissileHitEffect4";
            AttackSt attack = new AttackSt(StaAttackValue, attValueRation, track.missileOwner);
            hero.setPropEffect(HitEffect, attack, time);
            PlaySound(hero);
        }
    }

    /// <summary>
    /// The hero argument is not read, so the area attack spawns on every explosion, even one with
    /// no hero hit; the explode child must carry an Animator, since its result is used unchecked.
    /// </summary>
    IEnumerator explode(Hero hero)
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
            effect.GetComponent<Animator>().Play("explode");
        }

        SpawnExplodeSkill();
        yield return new WaitForSeconds(0.5f);

        DestroyMissile();
    }

    /// <summary>
    /// StaAttackValue is read through the property, so an unset value arrives as 17; the
    /// ExplodeSkill prefab must hold an ExplodeSkill4 component.
    /// </summary>
    void SpawnExplodeSkill()
    {
        GameObject clone = ExplodeSkill.Clone(cachedTransform.position, Quaternion.identity);
        clone.SetActive(true);
        ExplodeSkill4 script = clone.GetComponent<ExplodeSkill4>();
        script.StaAttackValue = StaAttackValue;
        script.owner = track.missileOwner;
    }
}
