/*
 * An Octopus variant that plays its trap animator's attack on hit and applies OctopusEffect5 with
 * a defence-scaled extra damage from attackValue (default 2 when the result is 0), passing the
 * trap's own transform to the effect. Buff110 adds to attackValue and raises StaAttackValue, and
 * both are restored after the hit.
 */
using UnityEngine;

public class Octopus5 : Octopus1
{
    public Animator trapAnim;

    protected override void OctopusHit()
    {
        if (trapAnim != null)
        {
            trapAnim.Play("attack");
        }
    }

    protected override void SetOctopusEffect(Hero hero)
    {
        float baseAttack = attackValue;
        float baseStaAttack = StaAttackValue;
        AdjustValueByOwnerBuff(hero);
        float extraDamage = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Octopus);
        if (extraDamage == 0)
        {
            extraDamage = 2f;
        }
        AttackSt attack = new AttackSt(StaAttackValue, 1, owner);
        hero.setPropEffect("OctopusEffect5", attack, extraDamage, cachedTransform);
        attackValue = baseAttack;
        StaAttackValue = baseStaAttack;
    }

    protected override void AdjustValueByOwnerBuff(Hero hitHero)
    {
        if (owner == null)
            return;
        Buff110 buff = owner.GetComponent<Buff110>();
        if (buff == null)
            return;
        // Example: attackValue 1 plus a control bonus of 1 gives 2 before the defence calculation.
        attackValue += buff.GetControlAdd(hitHero);
        StaAttackValue += StaAttackValue * buff.GetAttactAddRation(hitHero);
    }
}
