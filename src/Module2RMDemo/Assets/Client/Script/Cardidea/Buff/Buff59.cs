/*
 * Adds a summed percentage, as a fraction, to pickUpStaAddValue: val 10 adds 0.1.
 */
using UnityEngine;

public class Buff59 : BattleBuffBase {
    private float addValuePer=0;

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.pickUpStaAddValue+=addValuePer;
    }

    public override void initValues(float val)
    {
        addValuePer += val*0.01f;
    }
}
