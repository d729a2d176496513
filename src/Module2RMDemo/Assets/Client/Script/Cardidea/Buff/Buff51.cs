/*
 * A Buff49 variant that writes to the BURN energy slot.
 */
using UnityEngine;

public class Buff51 : Buff49
{
    protected override int index
    {
        get
        {
            return (int)EnergyAddByAttackEnum.BURN;
        }
    }
}
