/*
 * Adds a summed percentage, as a fraction, to attackValueAdd[0] when attached.
 */
using UnityEngine;

public class Buff42 : BattleBuffBase
{
    private float addValuePre = 0;
    public override void addToHero(Hero hero)
    {
        hero.heroAttr.attackValueAdd[0] += addValuePre;
    }

    public override void initValues(float val)
    {
        addValuePre += val*0.01f;
    }
}
