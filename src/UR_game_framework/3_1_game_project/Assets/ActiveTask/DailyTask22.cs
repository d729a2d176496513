/*
 * Adds one per "onPlayerUseRobot" notification, registered by name.
 */
using UnityEngine;

public class DailyTask22 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, "onPlayerUseRobot");
	}

	public void onPlayerUseRobot()
	{
		increaseStatusValue();
	}
}
