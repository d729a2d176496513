/*
 * A Buff112 variant whose successful roll yields prop id 1060.
 */
using UnityEngine;

public class Buff117 : Buff112
{
    protected override int propChangeId
    {
        get
        {
            return 1060;
        }
    }
}
