/*
 * A Buff17 variant that reduces prop hits by a ratio in the Fire slot.
 */
using UnityEngine;

public class Buff19 : Buff17
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Fire;
        }
    }
}
