/*
 * Shortens reviveTime by the summed values, clamped to the range 0 to 5 at attach time.
 */
using UnityEngine;

public class Buff57 : BattleBuffBase
{
    private float addValue = 0;

    public override void addToHero(Hero hero)
    {
        // Example: a total of 7 subtracts 5, and a negative total subtracts 0.
        addValue = Mathf.Clamp(addValue, 0, 5);
        hero.heroAttr.reviveTime -= addValue;
    }

    public override void initValues(float val)
    {
        addValue += val;
    }
}
