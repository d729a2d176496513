/*
 * Sets the hero's controlReduceRation entries 0 to 3 and entry 5 to the value from initValues,
 * leaving entry 4 as it was. It also adds 1 to staValueAdd[0].
 */
using UnityEngine;
public class BuffBlackMan : BattleBuffBase
{
    private float reduceValueRation;
    private float BLACK_MAN_ADD_STA_RATION = 1;

    protected virtual int index
    {
        get
        {
            return 1;
        }
    }

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.controlReduceRation[0] = reduceValueRation;
        hero.heroAttr.controlReduceRation[1] = reduceValueRation;
        hero.heroAttr.controlReduceRation[2] = reduceValueRation;
        hero.heroAttr.controlReduceRation[3] = reduceValueRation;
        hero.heroAttr.controlReduceRation[5] = reduceValueRation;

        // This is additive, so adding the buff twice adds 2.
        hero.heroAttr.staValueAdd[0] += BLACK_MAN_ADD_STA_RATION;
    }
    public override void initValues(float val)
    {
        reduceValueRation = val;
    }
}
