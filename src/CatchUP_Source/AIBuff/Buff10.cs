/*
 * Keeps Buff6's behaviour unchanged except that its index is 3.
 */
using UnityEngine;

public class Buff10 : Buff6
{
    protected override int index
    {
        get
        {
            return 3;
        }
    }
}
