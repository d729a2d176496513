/*
 * Energy orb used up by the first qualifying hero to touch it. It adds addEnergyPercent, swaps the
 * normal visual for the break visual, and after one second destroys the parent object.
 */
using UnityEngine;
using System.Collections;

public class PickupEnergy : SparkBehaviour {
	
	public float addEnergyPercent = 0;

	public Transform normal;

	public Transform breakBall;

	private Hero colliderHero;
	
	public bool OnlyForPlayer = true;
	
	void OnTriggerEnter2D(Collider2D other)
	{
		var hero = other.GetComponent<Hero>();
		if(hero == null || colliderHero != null) return;
		
		// With OnlyForPlayer set, heroes that are not Player are ignored and the orb stays
		// available.
		if(!(hero is Player) && OnlyForPlayer)
		{
			return;
		}
		
		colliderHero = hero;
	
		hero.PickUpEnergy(addEnergyPercent, 1);

		StartCoroutine(playBreak());
	}
	
	IEnumerator playBreak()
	{
		if (normal !=null) 
		{
			normal.gameObject.SetActive (false);
		}
		if (breakBall != null) 
		{
			breakBall.gameObject.SetActive(true);
		}

		yield return new WaitForSeconds (1f);

		if (cachedTransform.parent != null) 
		{
			Destroy (cachedTransform.parent.gameObject);
		}
	}
}
