/*
 * Adds the summed flat values to the hero's petTiemAddAbs when attached.
 */
using UnityEngine;

public class Buff41 : BattleBuffBase
{
    private float addValueAbs = 0;
    public override void addToHero(Hero hero)
    {
        hero.heroAttr.petTiemAddAbs += addValueAbs;
    }

    public override void initValues(float val)
    {
        addValueAbs += val;
    }
}
