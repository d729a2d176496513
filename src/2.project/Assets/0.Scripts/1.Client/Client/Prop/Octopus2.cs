/*
 * An Octopus variant that plays jump on hit and applies OctopusEffect2 with a defence-scaled slow
 * duration (default 2) and a defence-scaled extra damage from attackValue (default 1), then calls
 * DestroyObject, the same call the base uses to remove the trap on clients.
 */
using UnityEngine;

public class Octopus2 : Octopus1
{
    protected override void OctopusHit()
    {
        var animation = GetComponentInChildren<Animator>();
        if (animation != null)
        {
            animation.Play("jump");
        }
    }

    protected override void SetOctopusEffect(Hero hero)
    {
        base.AdjustValueByOwnerBuff(hero);
        float speedDownDuration = hero.heroAttr.GetPropDefenceByAddtion(speedDown.duration, PropType.Octopus);
        if (speedDownDuration == 0)
        {
            speedDownDuration = 2f;
        }
        // attackValue goes through the same octopus defence calculation as the duration; a zero
        // result becomes 1.
        float extraDamage = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Octopus);
        if (extraDamage == 0)
        {
            extraDamage = 1f;
        }
        AttackSt attack = new AttackSt(StaAttackValue, 1, owner);
        hero.setPropEffect("OctopusEffect2", attack, speedDownDuration, extraDamage);
        DestroyObject();
    }
}
