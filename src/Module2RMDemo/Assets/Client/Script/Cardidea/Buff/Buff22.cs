/*
 * A Buff18 variant that reduces prop hits by a flat amount in the Electric slot.
 */
using UnityEngine;

public class Buff22 : Buff18
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Electric;
        }
    }
}
