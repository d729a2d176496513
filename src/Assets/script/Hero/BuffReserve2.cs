/*
 * Copies the initValues amount into the hero's petReduceBaseTimeByHit, floored at zero, so -3
 * becomes 0.
 */
using UnityEngine;
public class BuffReserve2 : BattleBuffBase
{
    private float addValue;
    public override void addToHero(Hero hero)
    {
        hero.heroAttr.petReduceBaseTimeByHit = addValue;
    }
    public override void initValues(float val)
    {
        addValue = val;
        if (addValue < 0)
        {
            addValue = 0;
        }
    }
}
