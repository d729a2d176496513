/*
 * Writes the init value into the owner's propBattleReduceTime on attach, overwriting it;
 * initValues has to run first or zero is written.
 */
using UnityEngine;

public class Buff100 : BattleBuffBase 
{
    float reduceTime = 0;
    Hero owner;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        owner.heroAttr.propBattleReduceTime = reduceTime; 
    }

    public override void initValues(float val)
    {
        reduceTime = val;
    }
}
