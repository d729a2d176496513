/*
 * A Buff32 variant that adds a flat control value to the WATERSLIPPER slot.
 */
using UnityEngine;

public class Buff30 : Buff32
{
    protected override int index
    {
        get
        {
            return (int)ControlEffectEnum.WATERSLIPPER;
        }
    }
}
