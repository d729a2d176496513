/*
 * A Buff17 variant that reduces prop hits by a ratio in the Electric slot.
 */
using UnityEngine;

public class Buff21 : Buff17
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Electric;
        }
    }
}
