/*
 * Counts speed-up uses whose event argument is the Player, one per notification.
 */
using UnityEngine;

public class DailyTask12 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, SpecialTerr.EVENT_USE_SPEEDUP);
	}

	public void onUseSpeedUp(SparkEvent e)
	{
		Hero hero = (Hero)e.arg;
		if(hero is Player)
		{
			increaseStatusValue();
		}
	}
	
}
