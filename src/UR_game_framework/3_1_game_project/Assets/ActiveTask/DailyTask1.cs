/*
 * Adds one to progress for every token-use notification, with no check on who used it.
 */
using UnityEngine;

public class DailyTask1 : DailyTaskBase
{

	// Use this for initialization
	public void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, TokenShopMenuLogic.EVENT_USE_TOKEN);
	}

	public void onUseToken(SparkEvent e)
	{
		increaseStatusValue();
	}

}
