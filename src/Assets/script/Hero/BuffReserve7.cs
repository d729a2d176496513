/*
 * IsMorphReflect is true only for the owner while it has ShieldEffect1, with chance addValue.
 * initValues amounts add up, so 0.3 plus 0.2 gives 0.5.
 */
using UnityEngine;
public class BuffReserve7 : BattleBuffBase
{
    private float addValue;
    private Hero owner;

    public override void addToHero(Hero hero)
    {
        owner = hero;
    }
    public override void initValues(float val)
    {
        addValue += val;
    }

    public bool IsMorphReflect(Hero hero)
    {
        if (hero == owner && hero.GetComponent<ShieldEffect1>() != null && addValue >= Random.Range(0f, 1f))
        {
            return true;
        }
        return false;
    }
}
