/*
 * A Buff6 variant that adds a flat prop attack bonus to the PureBall slot.
 */
using UnityEngine;

public class Buff16 : Buff6
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.PureBall;
        }
    }
}
