/*
 * Exposes a recovery fraction and an IsUsed flag for other code to read and set.
 */
using UnityEngine;

public class Buff111 : BattleBuffBase
{
    private float val = 0;

    private Hero owner;

    public override void addToHero(Hero hero)
    {
        owner = hero;
    }

    public override void initValues(float val)
    {
        // val 30 becomes 0.3 and replaces any earlier value.
        this.val = val * 0.01f;
    }


    public float RecoverPrecent
    {
        get
        {
            return val;
        }
    }

    public bool IsUsed { get; set; }
}
