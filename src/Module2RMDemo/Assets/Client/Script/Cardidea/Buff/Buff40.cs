/*
 * Adds a summed percentage, as a fraction, to petTimeAddRation when attached.
 */
using UnityEngine;

public class Buff40 : BattleBuffBase
{
    private float addValuePre = 0;
    public override void addToHero(Hero hero)
    {
        hero.heroAttr.petTimeAddRation += addValuePre;
    }

    public override void initValues(float val)
    {
        addValuePre += val*0.01f;
    }
}
