/*
 * Adds one per "onPlayerUseSpeed" notification, registered by name.
 */
using UnityEngine;

public class DailyTask23 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, "onPlayerUseSpeed");
	}

	public void onPlayerUseSpeed()
	{
		increaseStatusValue();
	}
}
