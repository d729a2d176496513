/*
 * Adds one per PVP rank finish. Start is virtual, and DailyTask3 overrides it to register another
 * event.
 */
using UnityEngine;

public class DailyTask2 : DailyTaskBase
{

	// Use this for initialization
	public virtual void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_RANK);
	}

	public void onPVPRankFinished()
	{
		increaseStatusValue();
	}

}
