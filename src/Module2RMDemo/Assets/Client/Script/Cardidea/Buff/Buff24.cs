/*
 * A Buff18 variant that reduces prop hits by a flat amount in the Frost slot.
 */
using UnityEngine;

public class Buff24 : Buff18
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Frost;
        }
    }
}
