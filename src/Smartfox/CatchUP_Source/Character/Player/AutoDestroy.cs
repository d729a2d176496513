/*
 * Calls DestroyObject destroyDealyTime seconds after Start, one second by default.
 */
using UnityEngine;

public class AutoDestroy : SparkBehaviour 
{
    public float destroyDealyTime = 1f;

    void Start()
    {
        Invoke("DestroyObject",destroyDealyTime);
    }
}
