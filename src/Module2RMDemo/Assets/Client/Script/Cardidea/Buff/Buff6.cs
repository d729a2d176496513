/*
 * Adds the summed flat values to propAttackAddValue at the index slot, which is 1 unless a
 * subclass selects a PropAttackType slot.
 */
using UnityEngine;

public class Buff6 : BattleBuffBase
{
    private float addValueAbs=0;

    protected virtual int index
    {
        get
        {
            return 1;
        }
    }


    public override void addToHero(Hero hero)
    {
        hero.heroAttr.propAttackAddValue[index]+=addValueAbs;

    }

    public override void initValues(float val)
    {
        addValueAbs+=val;
    }
}
