/*
 * A Buff32 variant that adds a flat control value to the BURN slot.
 */
using UnityEngine;

public class Buff31 : Buff32
{
    protected override int index
    {
        get
        {
            return (int)ControlEffectEnum.BURN;
        }
    }
}
