/*
 * A Buff5 variant that applies the prop attack ratio to the PureBall slot.
 */
using UnityEngine;

public class Buff15 : Buff5
{
    protected override int index
    {
        get
        {
            return (int)PropAttackType.PureBall;
        }
    }

}
