/*
 * Sets notReduceEnergyOnPet on the owner when attached; initValues does nothing.
 */
using UnityEngine;

public class Buff109 : BattleBuffBase
{
    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        owner.heroAttr.notReduceEnergyOnPet = true;
    }

    public override void initValues(float val)
    {
    }
}
