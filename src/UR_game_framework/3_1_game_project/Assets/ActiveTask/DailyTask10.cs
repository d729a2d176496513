/*
 * Adds one to progress for every missile-use notification, with no sender check.
 */
using UnityEngine;

public class DailyTask10 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, propMissile1.EVENT_USE_MISSILE);
	}

	public void onUseMissile(SparkEvent e)
	{
		increaseStatusValue();
	}
	
}
