/*
 * A Buff49 variant that writes to the FREEZING energy slot.
 */
using UnityEngine;

public class Buff54 : Buff49
{
    protected override int index
    {
        get
        {
            return (int)EnergyAddByAttackEnum.FREEZING;
        }
    }

}
