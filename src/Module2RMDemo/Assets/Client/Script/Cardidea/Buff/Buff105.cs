/*
 * Adds a percentage bonus to the owner's petAttackAdd[0] when attached.
 */
using UnityEngine;

public class Buff105 : BattleBuffBase
{
    private float addValue  = 0;

    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        // initValues must run before this line, or 0 is added.
        owner.heroAttr.petAttackAdd[0] += addValue;
    }

    public override void initValues(float val)
    {
        addValue += val * 0.01f;
    }
}
