/*
 * Adds the summed flat values to pickUpTimeAddValue when attached.
 */
using UnityEngine;

public class Buff58 : BattleBuffBase
{
    private float addValueAbs=0;

    public override void addToHero(Hero hero)
    {
		hero.heroAttr.pickUpTimeAddValue+=addValueAbs;
    }

    public override void initValues(float val)
    {
        addValueAbs+=val;
    }
}
