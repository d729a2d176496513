/*
 * Adds a flat amount to controlAddValue at the index slot, which is ELECTRIFIY unless a subclass
 * overrides it; repeated initValues calls sum.
 */
using UnityEngine;

public class Buff32 : BattleBuffBase
{
    private float addValueAbs=0;

    protected virtual int index
    {
        get
        {
            return (int)ControlEffectEnum.ELECTRIFIY;
        }

    }

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.controlAddValue[index] += addValueAbs;
    }

    public override void initValues(float val)
    {
        addValueAbs+=val;
    }
}
