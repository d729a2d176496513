/*
 * Raises the block at 10 units per second for 0.4 seconds, then stops it.
 */
using UnityEngine;

public class mech_Block : SparkBehaviour
{
    public void activate()
    {
        cachedRigidBody2D.velocity = new Vector2(0, 10);
        Invoke("stop", 0.4f);
    }

    void stop()
    {
        cachedRigidBody2D.velocity = Vector2.zero;
    }
}
