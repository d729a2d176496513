/*
 * Adds a percentage to propHitReduceRation at the index slot, which is 1 unless a subclass
 * overrides it.
 */
using UnityEngine;

public class Buff17 : BattleBuffBase
{
    private float reduceValuePer=0;

    protected virtual int index
    {
        get
        {
            return 1;
        }
    }

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.propHitReduceRation[index] += reduceValuePer;
    }

    public override void initValues(float val)
    {
        // val 10 adds 0.1, and repeated calls sum.
        reduceValuePer += val*0.01f;
    }
}
