/*
 * Stop clears the hero's CanStand flag and zeroes its velocity, and Run sets CanStand back.
 */
using UnityEngine;

public class StopHero : MonoBehaviour {

	public Hero hero;


	public void Stop()
	{
		Debug.LogError("Stop");
		hero.CanStand = false;
		hero.cachedRigidBody2D.velocity = Vector3.zero;
	}


	public void Run()
	{
		Debug.LogError("Run");
		hero.CanStand = true;


	}
}
