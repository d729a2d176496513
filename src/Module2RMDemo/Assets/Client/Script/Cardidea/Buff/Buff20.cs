/*
 * A Buff18 variant that reduces prop hits by a flat amount in the Fire slot.
 */
using UnityEngine;

public class Buff20 : Buff18
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Fire;
        }
    }
}
