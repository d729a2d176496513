/*
 * Temporary platform that destroys itself after AutoDestroyTime, a value read from the network
 * instantiation stream. It tracks colliders named GroundCheck or ClimbCheck that touch it. If any
 * are still present when the timer fires, it waits frame by frame until they have all left, and
 * only then destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TempGround : SparkBehaviour,INetworkInstantiatedCallback
{
    public float AutoDestroyTime;

    List<Collider2D> colliderObj = new List<Collider2D>();

    public void Start()
    {
        // Schedules with AutoDestroyTime as it stands when Start runs; changing the value later
        // does not reschedule.
        Invoke("DestroyGround", AutoDestroyTime);
    }

    void DestroyGround()
    {
        if (colliderObj.Count == 0)
        {
            DestroyObject();
        }
        else
        {
            StartCoroutine(delayDestroy());
        }
    }

    IEnumerator delayDestroy()
    {
        while (colliderObj.Count > 0)
        {
            yield return null;
        }
        DestroyObject();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name == "GroundCheck" || other.name == "ClimbCheck")
        {
            if (!colliderObj.Contains(other))
            {
                colliderObj.Add(other);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.name == "GroundCheck" || other.name == "ClimbCheck")
        {
            colliderObj.Remove(other);
        }
    }

	public void OnNetworkInst(uLink.BitStream ps)
	{
		// Reads a single float, so the sender must write the lifetime first in the stream.
		this.AutoDestroyTime = ps.Read<float>();
	}
}
