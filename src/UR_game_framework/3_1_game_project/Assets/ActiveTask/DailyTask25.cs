/*
 * Adds one per "onPlayerUseMagnet" notification, registered by that name.
 */
using UnityEngine;

public class DailyTask25 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, "onPlayerUseMagnet");
	}

	public void onPlayerUseMagnet()
	{
		increaseStatusValue();
	}
}
