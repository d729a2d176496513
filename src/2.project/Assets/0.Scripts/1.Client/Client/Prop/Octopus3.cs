/*
 * A damaging Octopus variant without a slow. On hit it plays attack, applies OctopusEffect3 with
 * extra damage taken from attackValue through the hero's octopus defence, and plays the hit sound
 * when a Player is the target or the owner. Its Buff110 adjustment adds the control bonus to
 * attackValue instead of the slow duration. Both values are restored after each hit. Only this
 * variant reacts to Spore colliders in the base trigger handler.
 */
using UnityEngine;

public class Octopus3 : Octopus1
{
    protected override void OctopusHit()
    {
        var animation = GetComponentInChildren<Animator>();
        if (animation != null)
        {
            animation.Play("attack");
        }
    }

    protected override void SetOctopusEffect(Hero hero)
    {
        float baseAttack = attackValue;
        float baseStaAttack = StaAttackValue;
        AdjustValueByOwnerBuff(hero);

        // No fallback here, so a zero result is passed to the effect as it is.
        float extraDamage = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Octopus);
        AttackSt attack = new AttackSt(StaAttackValue, 1, owner);
        hero.setPropEffect("OctopusEffect3", attack, extraDamage);
        attackValue = baseAttack;
        StaAttackValue = baseStaAttack;
        PlaySound(hero);
    }

    private void PlaySound(Hero target)
    {
        if (target is Player || owner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.hit);
        }
    }

    protected override void AdjustValueByOwnerBuff(Hero hitHero)
    {
        if (owner == null)
            return;
        Buff110 buff = owner.GetComponent<Buff110>();
        if (buff == null)
            return;
        // Example: attackValue 1 with a control bonus of 0.5 becomes 1.5 before the defence
        // calculation.
        attackValue += buff.GetControlAdd(hitHero);
        StaAttackValue += StaAttackValue * buff.GetAttactAddRation(hitHero);
    }

}
