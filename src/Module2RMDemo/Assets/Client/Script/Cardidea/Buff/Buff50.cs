/*
 * A Buff49 variant that writes to the FLIP energy slot.
 */
using UnityEngine;

public class Buff50 : Buff49
{
    protected override int index
    {
        get
        {
            return (int)EnergyAddByAttackEnum.FLIP;
        }
    }
}
