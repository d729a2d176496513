/*
 * A Buff5 variant that applies the prop attack ratio to the Frost slot.
 */
using UnityEngine;

public class Buff11 : Buff5
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Frost;
        }
    }
}
