/*
 * A Buff18 variant that reduces prop hits by a flat amount in the PureBall slot.
 */
using UnityEngine;

public class Buff28 : Buff18
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.PureBall;
        }
    }

}
