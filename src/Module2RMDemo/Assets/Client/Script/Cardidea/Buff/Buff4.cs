/*
 * Subtracts the summed flat values from hitValueAdd[1]: val 3 stores -3, which is added when
 * attached.
 */
using UnityEngine;

public class Buff4 : BattleBuffBase {
    private float addValueAbs;

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.hitValueAdd[1] += addValueAbs;
    }

    public override void initValues(float val)
    {
        addValueAbs -= val;
    }
}
