/*
 * Adds a summed percentage, as a fraction, to staValueAdd[0] when attached.
 */
using UnityEngine;

public class Buff44 : BattleBuffBase
{
    private float addValuePer = 0;

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.staValueAdd[0] += addValuePer;
    }

    public override void initValues(float val)
    {
        addValuePer += val*0.01f;
    }
}
