/*
 * A Buff17 variant that reduces prop hits by a ratio in the Frost slot.
 */
using UnityEngine;

public class Buff23 : Buff17
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Frost;
        }
    }
}
