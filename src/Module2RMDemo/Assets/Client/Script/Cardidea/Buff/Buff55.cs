/*
 * A Buff49 variant that writes to the DISABLE energy slot.
 */
using UnityEngine;

public class Buff55 : Buff49
{
    protected override int index
    {
        get
        {
            return (int)EnergyAddByAttackEnum.DISABLE;
        }
    }

}
