/*
 * One-shot pickup that restores a percentage of a hero's sta. The first qualifying hero posts the
 * heart event, receives addStaPercent scaled by its pickUpStaAddValue, and triggers the effects
 * and the sound on clients. The object is removed half a second later.
 */
using UnityEngine;
using System.Collections;

public class PickupSta : SparkBehaviour {

    public static string EVENT_PICKUP_HEART = "onPlayerPickHeart";

	public float addStaPercent = 0;

	public Transform pickupEffect;
	
	public SpriteRenderer view;
	
	public GameObject RootGameObj;
	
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

		SparkNotificationExtension.PostEvent(this, EVENT_PICKUP_HEART, EVENT_PICKUP_HEART, hero); 
		colliderHero = hero;

        // The bonus is written into the field itself; for example, 20 with a 0.5 bonus becomes 30.
        // colliderHero ensures this runs only once.
        addStaPercent *= (1 + hero.heroAttr.pickUpStaAddValue);
		hero.addStaPercent(addStaPercent);

        if (hero.effectManger != null)
        {
            hero.effectManger.PlayAddSta();
        }

		if(pickupEffect != null)
		{
			pickupEffect.gameObject.SetActive(true);
		}
		
		if(view != null)
		{ 
			view.enabled = false;
		}
		
		StartCoroutine(delayDestroy());


        // play the pickup sound clip for colleting sta
        if (!SparkNetwork.isServer)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.milk);
        }
	}
	
	
	IEnumerator delayDestroy()
	{
		yield return new WaitForSeconds(0.5f);
		// When RootGameObj is set, the whole prop hierarchy goes instead of just this object.
		if(RootGameObj != null)
		{
			Destroy(RootGameObj);
		}
		else 
		{		
			Destroy(cachedGameObject);
		}
	}
}
