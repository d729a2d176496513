/*
 * Adds a summed percentage to attackAddtionEnergy at the index slot, which is WATERSLIPPER unless
 * a subclass selects another EnergyAddByAttackEnum slot.
 */
using UnityEngine;

public class Buff49 : BattleBuffBase
{
    private float addValuePer=0;

   private Hero owner;

    protected virtual int index
    {
        get
        {
            return (int)EnergyAddByAttackEnum.WATERSLIPPER;
        }
    }

    public override void addToHero(Hero hero)
    {
        owner = hero;
        owner.heroAttr.attackAddtionEnergy[index]+=addValuePer;
    }

    public override void initValues(float val)
    {
        addValuePer+=val*0.01f;
    }
}
