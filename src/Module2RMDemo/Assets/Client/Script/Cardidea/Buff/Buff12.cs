/*
 * A Buff6 variant that adds a flat prop attack bonus to the Frost slot.
 */
using UnityEngine;

public class Buff12 : Buff6
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.Frost;
        }
    }
}
