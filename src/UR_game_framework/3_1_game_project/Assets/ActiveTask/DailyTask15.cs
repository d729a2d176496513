/*
 * Counts treasure-box pickups whose event argument is the Player, one per notification.
 */
using UnityEngine;

public class DailyTask15 : DailyTaskBase
{

	// Use this for initialization
	void Start () { SparkNotification.Instance.AddListener(this, CrashBoxItem.EVENT_GET_TREASUREBOX);}

	public void onPlayerGetTreasureBox(SparkEvent e)
	{
		Hero hero = (Hero)e.arg;
		if(hero is Player)
		{
			increaseStatusValue();
		}
	}
}
