/*
 * Adds a summed percentage, as a fraction, to trapRangeAddRation when attached.
 */
using UnityEngine;

public class Buff33 : BattleBuffBase
{
    private float addValuePre = 0;
    public override void addToHero(Hero hero)
    {
        hero.heroAttr.trapRangeAddRation += addValuePre;
    }

    public override void initValues(float val)
    {
        addValuePre += val * 0.01f;
    }
}
