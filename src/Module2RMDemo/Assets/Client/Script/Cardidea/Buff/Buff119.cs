/*
 * Stores the number given to initValues unchanged and exposes it as AddTime; attaching only
 * records the owner.
 */
using UnityEngine;

public class Buff119 : BattleBuffBase
{
    private Hero owner;

    private float addTime = 0;

    public override void addToHero(Hero hero)
    {
        owner = hero;
    }

    public override void initValues(float val)
    {
        addTime = val;
    }

    public float AddTime
    {
        get { return addTime; }
    }

    
}
