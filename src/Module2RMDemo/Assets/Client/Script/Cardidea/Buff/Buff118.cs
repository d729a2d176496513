/*
 * A Buff112 variant whose successful roll yields prop id 1070.
 */
using UnityEngine;

public class Buff118 : Buff112
{
    protected override int propChangeId
    {
        get
        {
            return 1070;
        }
    }
}
