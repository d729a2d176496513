/*
 * A Buff49 variant that writes to the CONFUSION energy slot.
 */
using UnityEngine;

public class Buff52: Buff49
{
    protected override int index
    {
        get
        {
            return (int)EnergyAddByAttackEnum.CONFUSION;
        }
    }
}
