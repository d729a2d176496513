/*
 * A Buff35 variant that reduces control by a flat amount in the ELECTRIFIY slot.
 */
using UnityEngine;

public class Buff36 : Buff35
{
    protected override int index
    {
        get
        {
            return (int)ControlEffectEnum.ELECTRIFIY;
        }
    }
}
