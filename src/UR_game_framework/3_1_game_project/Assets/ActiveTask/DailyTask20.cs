/*
 * Adds one per "onPlayerGetStartProp" notification, registered by that name.
 */
using UnityEngine;

public class DailyTask20 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, "onPlayerGetStartProp");
	}

	public void onPlayerGetStartProp() 
	{
		increaseStatusValue();
	}
}
