/*
 * A Buff112 variant whose successful roll yields prop id 1020.
 */
using UnityEngine;

public class Buff113 : Buff112
{
    protected override int propChangeId
    {
        get
        {
            return 1020;
        }
    }
}
