/*
 * Overriding Start means only the bounty event is registered, so the inherited rank handler is not
 * subscribed here.
 */
using UnityEngine;

public class DailyTask3 : DailyTask2
{

	// Use this for initialization
	public override void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BOUNTY);
	}

	public void onPVPBountyFinished()
	{
		increaseStatusValue();
	}

}
