/*
 * Adds a flat amount to propHitReduceValue at the index slot, which is 1 unless a subclass
 * overrides it.
 */
using UnityEngine;

public class Buff18 : BattleBuffBase
{
    private float reduceValueAbs=0;

    protected virtual int index
    {
        get
        {
            return 1;
        }
    }

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.propHitReduceValue[index]+=reduceValueAbs;
    }

    public override void initValues(float val)
    {
        // Values from repeated calls sum.
        reduceValueAbs+=val;
    }
}
