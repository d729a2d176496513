/*
 * One-shot pad that pushes the first qualifying hero along the x axis by addForce, then destroys
 * itself 0.3 seconds later.
 */
using UnityEngine;
using System.Collections;

public class PickupPush : SparkBehaviour {
	
	 public float addForce = 0;
	
	private Hero colliderHero;
	
	public bool OnlyForPlayer = true;
	
	void OnTriggerEnter2D(Collider2D other)
	{
		var hero = other.GetComponent<Hero>();
		if(hero == null || colliderHero != null) return;
		
		if(!(hero is Player) && OnlyForPlayer)
		{
			return;
		}

		colliderHero = hero;
		
	
		// A positive addForce pushes right and a negative one pushes left; the force is applied
		// once, as a single AddForce call.
		Vector2 addF = Vector3.right * addForce;

		hero.cachedRigidBody2D.AddForce((Vector2)addF);
		StartCoroutine(delayDestroy());
	}
	
	
	
	IEnumerator delayDestroy()
	{
		yield return new WaitForSeconds(0.3f);
		Destroy(cachedGameObject);
	}
}
