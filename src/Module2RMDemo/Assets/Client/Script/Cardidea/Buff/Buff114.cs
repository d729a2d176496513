/*
 * A Buff112 variant whose successful roll yields prop id 1030.
 */
using UnityEngine;

public class Buff114 : Buff112
{
    protected override int propChangeId
    {
        get
        {
            return 1030;
        }
    }
}
