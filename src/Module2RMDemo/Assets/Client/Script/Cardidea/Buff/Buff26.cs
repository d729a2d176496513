/*
 * A Buff18 variant that reduces prop hits by a flat amount in the Corrode slot.
 */
using UnityEngine;

public class Buff26 : Buff18
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Corrode;
        }
    }

}
