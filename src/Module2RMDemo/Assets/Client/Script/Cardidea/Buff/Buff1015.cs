/*
 * Lets the owner use a prop despite debuffs: UseUniqueOnDebuff calls DestroyMe on the DebuffEffect
 * entries it finds in CurrentPropEffect, then calls usePropIngoreDebuff.
 */
using UnityEngine;

public class Buff1015 : BattleBuffBase
{

    protected Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
    }

    public override void initValues(float val)
    {
     
    }

    public bool UseUniqueOnDebuff(int propIndex)
    {
        for (int i = 0; i < owner.CurrentPropEffect.Count; i++)
        {
            PropEffect effect = owner.CurrentPropEffect[i];
            if (effect is DebuffEffect)
            {
                effect.DestroyMe();                
            }
        }
        // The hero's result is returned unchanged.
        return owner.usePropIngoreDebuff(propIndex);
    }
}
