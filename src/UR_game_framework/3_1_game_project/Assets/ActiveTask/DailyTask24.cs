/*
 * Adds one per "onPlayerUseShield" notification, registered by that name.
 */
using UnityEngine;

public class DailyTask24 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, "onPlayerUseShield");
	}

	public void onPlayerUseShield()
	{
		increaseStatusValue();
	}
}
