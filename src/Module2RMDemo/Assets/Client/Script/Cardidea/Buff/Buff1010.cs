/*
 * Raises the hero's reduceMountEnergy by a percentage given through initValues, applied once when
 * attached.
 */
using UnityEngine;

public class Buff1010 : BattleBuffBase
{
    protected Hero owner;
    private float reducePre = 0;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        owner.heroAttr.reduceMountEnergy += reducePre;       
    }

    public override void initValues(float val)
    {
        // Percent becomes a fraction and calls sum: 20 then 10 gives 0.3.
        reducePre += val * 0.01f;
    }
}
