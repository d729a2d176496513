/*
 * A Buff112 variant whose successful roll yields prop id 1040.
 */
using UnityEngine;

public class Buff115 : Buff112
{
    protected override int propChangeId
    {
        get
        {
            return 1040;
        }
    }
}
