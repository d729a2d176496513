/*
 * One-shot pickup for the Player. The first Player to touch it posts a collect event named
 * CurseBox, gains energy and shows the pickup effect, and the box is destroyed 0.3 seconds later.
 */
using UnityEngine;
using System.Collections;

public class PickupCurseBox : SparkBehaviour {
	
	public float addEnergyPercent = 0;
	
	public Transform pickupEffect;
	
	private Hero colliderHero;
	
	void OnTriggerEnter2D(Collider2D other)
	{
		var hero = other.GetComponent<Player>();
		// colliderHero blocks a second trigger while the destroy delay is still running.
		if(hero == null || colliderHero != null) return;
		
		SparkNotificationExtension.PostEvent(this, CollectableItem.EVENT_COLLECT_ITEM, CollectableItem.EVENT_COLLECT_ITEM, new CollectableItem.ItemCollectInfo { Collector = hero, ItemName = "CurseBox" });
		
		colliderHero = hero;

		hero.PickUpEnergy(addEnergyPercent, 1);
        pickupEffect.gameObject.SetActive(true);
		
		StartCoroutine(delayDestroy());
	}
	
	IEnumerator delayDestroy()
	{
		yield return new WaitForSeconds(0.3f);
		DestroyObject();
	}
}
