/*
 * Adds the summed flat values to attackValueAdd[1] when attached.
 */
using UnityEngine;

public class Buff43 : BattleBuffBase
{
    private float addValueAbs = 0;
    public override void addToHero(Hero hero)
    {
        hero.heroAttr.attackValueAdd[1] += addValueAbs;
    }

    public override void initValues(float val)
    {
        addValueAbs += val;
    }
}
