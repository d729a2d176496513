/*
 * Counts mount events whose sender is the current Player instance, one per event.
 */
using UnityEngine;

public class DailyTask13 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, Hero.EVENT_PLAYER_MOUNT);
	}

	public void onPlayerMount(SparkEvent e)
	{
		Hero hero = (Hero)e.sender;
		if(hero == Player.Instance)
		{
			increaseStatusValue();
		}
	}
	
}
