/*
 * Adds a summed percentage to propAttackAddRation at the index slot, which is 1 unless a subclass
 * selects a PropAttackType slot.
 */
using UnityEngine;

public class Buff5 : BattleBuffBase
{
    private float addValuePer;

    protected virtual int index
    {
        get
        {
            return 1;
        }
    }

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.propAttackAddRation[index] += addValuePer;
    }

    public override void initValues(float val)
    {
        addValuePer += val * 0.01f;
    }
}
