/*
 * Sets initEnergy to the summed fraction, replacing any earlier value instead of adding to it.
 */
using UnityEngine;

public class Buff48 : BattleBuffBase {
    private float addValuePer = 0;
    public override void addToHero(Hero hero)
    {
        hero.heroAttr.initEnergy = addValuePer;
    }

    public override void initValues(float val)
    {
        addValuePer += val * 0.01f;
    }
}
