/*
 * The trigger logic of Octopus4's poison gas. Each Player or AI other than Owner that enters gets
 * OctopusEffect4, with a slow ratio scaled by its octopus defence. A hero leaves the hit list when
 * it exits or when the gas is reset. Owner, speedDownRation and StaAttackValue are set by Octopus4
 * each time the gas appears.
 */
using System.Collections.Generic;
using UnityEngine;

public class Octopus4Skill : SparkBehaviour
{
    public Hero Owner { get; set; }
    public float speedDownRation { get; set; }
    public float StaAttackValue { get; set; }

    List<Hero> hittedHeros = new List<Hero>();

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null || hero == Owner)
            return;
        if (hittedHeros.Contains(hero))
            return;
        if (hero is Player || hero is AI)
        {
            float baseStaAttack = StaAttackValue;
            AdjustValueByOwnerBuff(hero);
            float ration = hero.heroAttr.GetPropDefenceByAddtion(speedDownRation, PropType.Octopus);
            AttackSt attack = new AttackSt(StaAttackValue, 1, Owner);
            // Only heroes for which setPropEffect returned an effect are recorded, so a hero that
            // got null can be hit again on a later entry.
            if (hero.setPropEffect("OctopusEffect4", attack, ration) != null)
            {
                hittedHeros.Add(hero);
            }
            // Restored so the Buff110 bonus counts for this hero only.
            StaAttackValue = baseStaAttack;
        }
    }

    private void AdjustValueByOwnerBuff(Hero hitHero)
    {
        if (Owner == null)
            return;
        Buff110 buff = Owner.GetComponent<Buff110>();
        if (buff == null)
            return;
        StaAttackValue += StaAttackValue * buff.GetAttactAddRation(hitHero);
    }

    /// <summary>
    /// Leaving removes the hero's OctopusEffect4 at once and lets it be hit again on re-entry; a
    /// hero without that component stays in the list.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null || hero == Owner)
            return;
        if (hero is Player || hero is AI)
        {
            OctopusEffect4 effect = hero.GetComponent<OctopusEffect4>();
            if (effect != null)
            {
                effect.DestroyMe();
                hittedHeros.Remove(hero);
            }
        }
    }

    /// <summary>
    /// Called by Octopus4 when the gas hides; removes each recorded hero's effect and clears the
    /// list.
    /// </summary>
    public void ResetHitHero()
    {
        for (int i = 0; i < hittedHeros.Count; i++)
        {
            OctopusEffect4 effect = hittedHeros[i].GetComponent<OctopusEffect4>();
            if (effect != null)
            {
                effect.DestroyMe();
            }
        }
        hittedHeros.Clear();
    }
}
