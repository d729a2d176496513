/*
 * A Buff49 variant that writes to the HEAVY energy slot.
 */
using UnityEngine;

public class Buff53 : Buff49
{
    protected override int index
    {
        get
        {
            return (int)EnergyAddByAttackEnum.HEAVY;
        }
    }

}
