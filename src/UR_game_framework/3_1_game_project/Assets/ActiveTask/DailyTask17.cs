/*
 * Counts heart pickups whose event argument is the current Player instance, one per pickup.
 */
using UnityEngine;

public class DailyTask17 : DailyTaskBase
{

	// Use this for initialization
	public void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, PickupSta.EVENT_PICKUP_HEART);
	}

	public void onPlayerPickHeart(SparkEvent e)
	{
		Hero hero = (Hero)e.arg;
		if(hero == Player.Instance)
		{
			increaseStatusValue();
		}
	}
	
}
