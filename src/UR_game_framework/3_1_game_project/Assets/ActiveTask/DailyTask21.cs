/*
 * Adds one per "onPlayerUseOctopus" notification, registered by that name.
 */
using UnityEngine;

public class DailyTask21 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, "onPlayerUseOctopus");
	}

	public void onPlayerUseOctopus()
	{
		increaseStatusValue();
	}
}
