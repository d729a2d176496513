/*
 * Only records the hero it is attached to; initValues does nothing.
 */
using UnityEngine;

public class Buff1011 : BattleBuffBase
{
    protected Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
    }

    public override void initValues(float val)
    {
        
    }
}
