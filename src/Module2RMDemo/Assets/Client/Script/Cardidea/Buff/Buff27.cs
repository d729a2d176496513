/*
 * A Buff17 variant that reduces prop hits by a ratio in the PureBall slot.
 */
using UnityEngine;

public class Buff27 : Buff17
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.PureBall;
        }
    }
}
