/*
 * A Buff49 variant that writes to attackAddtionEnergy slot 0.
 */
using UnityEngine;

public class Buff56 : Buff49
{
    protected override int index
    {
        get
        {
            return 0;
        }
    }
}
