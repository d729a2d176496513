/*
 * One-shot pickup for the Player that adds timeSeconds to the countdown menu. It posts a collect
 * event named Time, plays a sound, swaps the view for the pickup effect and destroys itself 0.3
 * seconds later. setVisible lets outside code show or hide the first child.
 */
using UnityEngine;
using System.Collections;

public class PickupTime : SparkBehaviour,IHideable {
	
	public Transform pickupEffect;
	
	public Transform view;
	
	public int timeSeconds = 0;
	
	private Hero colliderHero;
	private GameObject showHideTarget;
	
	public void Awake()
	{
		// Needs at least one child; GetChild(0) throws if there is none.
		showHideTarget = cachedTransform.GetChild(0).gameObject;
	}
	
	public void setVisible(bool visible)
	{
		if(showHideTarget != null)
		{
			showHideTarget.SetActive(visible);
		}
	}
	
	
	void OnTriggerEnter2D(Collider2D other)
	{
		var hero = other.GetComponent<Player>();
		if(hero == null || colliderHero != null) return;

		colliderHero = hero;
		
		CountDownMenu countDownMenu = SparkSingleton<UIManager>.Instance.getMenu<CountDownMenu>();
		
		
        // Without a countdown menu no time is added, but the pickup is still used up.
        if(countDownMenu!=null)
		   countDownMenu.AddTime(timeSeconds);

        SparkNotificationExtension.PostEvent(this, CollectableItem.EVENT_COLLECT_ITEM, CollectableItem.EVENT_COLLECT_ITEM, new CollectableItem.ItemCollectInfo {Collector = hero, ItemName =  "Time"});

        pickupEffect.gameObject.SetActive(true);
        view.gameObject.SetActive(false);
		
		StartCoroutine(delayDestroy());


        // play the pickup sound clip for collecting time
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.get1);
	}
	
	IEnumerator delayDestroy()
	{
		yield return new WaitForSeconds(0.3f);
		Destroy(cachedGameObject);
	}
}
