/*
 * A Buff17 variant that reduces prop hits by a ratio in the Corrode slot.
 */
using UnityEngine;

public class Buff25 : Buff17
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Corrode;
        }
    }

}
