/*
 * Adds a flat amount to controlReduceValue at the index slot, which is BURN unless a subclass
 * overrides it; repeated initValues calls sum.
 */
using UnityEngine;

public class Buff35 : BattleBuffBase
{
    private float reduceValueAbs=0;

    protected virtual int index
    {
        get
        {
            return (int)ControlEffectEnum.BURN;
        }

    }

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.controlReduceValue[index]+=reduceValueAbs;
    }

    public override void initValues(float val)
    {
        reduceValueAbs+=val;
    }
}
