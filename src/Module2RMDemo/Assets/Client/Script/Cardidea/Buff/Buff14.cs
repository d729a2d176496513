/*
 * A Buff6 variant that adds a flat prop attack bonus to the Corrode slot.
 */
using UnityEngine;

public class Buff14 : Buff6
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Corrode;
        }
    }
}
