/*
 * A Buff112 variant whose successful roll yields prop id 1050.
 */
using UnityEngine;

public class Buff116 : Buff112
{
    protected override int propChangeId
    {
        get
        {
            return 1050;
        }
    }
}
