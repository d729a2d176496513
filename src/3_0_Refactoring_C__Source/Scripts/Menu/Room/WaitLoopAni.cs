/*
 * Rotates the object -30 degrees about its forward axis every 0.1 seconds, looping.
 */
using UnityEngine;
using MS.Utility;

public class WaitLoopAni : SparkBehaviour
{

	void Start ()
	{
		InvokeRepeating ("Turn", 0, 0.1f);
	}

	void Turn ()
	{
		cachedTransform.Rotate (Vector3.forward, -30);

	}
}
