/*
 * Sticky ground strip that slows each Player or AI hero staying in its trigger. It halves the
 * hero's top speed and current velocity and turns on the slow-run animation and speed-down effect.
 * It undoes all of this when the hero leaves or gains an exempting state. trigHeros records slowed
 * heroes, so the slowdown is applied once and restored once. dicPlayedEffect keeps each slowed
 * hero's x at the last footprint, and Update spawns a StayEffect clone every 1.3 units of
 * horizontal travel.
 */
using System;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;

public class GlueGround : SparkBehaviour
{
    private const float SpeedDownRation = 0.5f;
    private const float PlayEffectDis = 1.3f;

    public GameObject StayEffect;

    List<Hero> trigHeros = new List<Hero>();

    Dictionary<Hero, float> dicPlayedEffect = new Dictionary<Hero, float>();

    void OnTriggerStay2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        // Stay fires every physics step, so the list check keeps the slowdown from stacking. A
        // slowed hero that becomes exempt while inside, by mounting or gaining a listed effect, is
        // restored here.
        if (!trigHeros.Contains(hero))
        {
            // HitHero checks eligibility again, so an exempt hero is retried each step until it
            // qualifies.
            HitHero(hero);
        }
        else if (!CanBeatByGlue(hero))
        {
            Restore(hero);
        }
    }

    void HitHero(Hero hero)
    {
        if (CanBeatByGlue(hero))
        {
            hero.changeMaxSpeed(SpeedDownRation);
            hero.cachedRigidBody2D.velocity *= SpeedDownRation;
            trigHeros.Add(hero);
            if (hero.effectManger != null)
            {
                hero.effectManger.PlaySpeedDown();
            }
            hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "isRunSlow", true);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();

        if (hero != null && trigHeros.Contains(hero))
        {
            Restore(hero);
        }
    }

    void Restore(Hero hero)
    {
        // The same ratio that HitHero passed to changeMaxSpeed is passed back here.
        hero.restoreMaxSpeed(SpeedDownRation);
        trigHeros.Remove(hero);
        // Dropping the stored x makes the next entry record a fresh baseline instead of playing an
        // effect at once.
        dicPlayedEffect.Remove(hero);
        if (hero.effectManger != null)
        {
            hero.effectManger.StopSpeedDown();
        }
        hero.animationBroadcaster.SetAnimationBool("ViewHolder", hero.playerAnimator, "isRunSlow", false);
    }

    void Update()
    {
        for (int i = 0; i < trigHeros.Count; i++)
        {
            CheckPlayEffect(trigHeros[i]);
        }
    }

    void CheckPlayEffect(Hero hero)
    {
        // The first visit only records the baseline; no effect plays.
        if (!dicPlayedEffect.ContainsKey(hero))
        {
            dicPlayedEffect.Add(hero, hero.cachedTransform.position.x);
        }
        else
        {
            float prevX = dicPlayedEffect[hero];
            // Example: baseline 10.0 and hero at 11.4 gives 1.4 > 1.3, so an effect plays and the
            // baseline becomes 11.4.
            if (Mathf.Abs(hero.cachedTransform.position.x - prevX) > PlayEffectDis)
            {
                PlayEffect(hero);
                dicPlayedEffect[hero] = hero.cachedTransform.position.x;
            }
        }

    }

    void PlayEffect(Hero hero)
    {
        // The clone keeps StayEffect's own height and takes only the hero's x.
        Vector3 pos = new Vector3(hero.cachedTransform.position.x, StayEffect.transform.position.y, 0);
        GameObject tmp = StayEffect.Clone(pos, Quaternion.identity);
        tmp.SetActive(true);
    }

    bool CanBeatByGlue(Hero hero)
    {
        if (!(hero is Player) && !(hero is AI))
        {
            return false;
        }
        if (hero.mounting)
        {
            return false;
        }
        // Any one of these four effects exempts the hero.
        for (int i = 0; i < hero.CurrentPropEffect.Count; i++)
        {
            if (hero.CurrentPropEffect[i] is ShieldEffect1)
            {
                return false;
            }
            if (hero.CurrentPropEffect[i] is UniqueRockEffect)
            {
                return false;
            }
            if (hero.CurrentPropEffect[i] is UniqueFlyEffect)
            {
                return false;
            }
            if (hero.CurrentPropEffect[i] is UniqueWaterEffect)
            {
                return false;
            }
        }

        return true;
    }
}
