/*
 * A Buff32 variant that adds a flat control value to the FREEZING slot.
 */
using UnityEngine;

public class Buff29 : Buff32
{

    protected override int index
    {
        get
        {
            return (int)ControlEffectEnum.FREEZING;
        }
    }    
}
