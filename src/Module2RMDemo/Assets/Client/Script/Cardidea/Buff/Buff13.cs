/*
 * A Buff5 variant that applies the prop attack ratio to the Corrode slot.
 */
using UnityEngine;

public class Buff13 : Buff5
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Corrode;
        }
    }
}
