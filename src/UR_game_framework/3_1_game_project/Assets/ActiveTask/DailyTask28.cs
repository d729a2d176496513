/*
 * Adds one per brawl PVP finish, whatever integer result the event carries.
 */
using UnityEngine;

public class DailyTask28 : DailyTaskBase
{

	// Use this for initialization
	public void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BRAWL);
	}

	public void onPVPBrawlFinished(SparkEvent e)
	{
		int result = (int)e.arg;
		increaseStatusValue();
	}
}
