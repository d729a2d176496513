/*
 * Counts box crashes whose crash data owner is the current Player instance, one each.
 */
using UnityEngine;

public class DailyTask14 : DailyTaskBase
{

	// Use this for initialization
	void Start () { SparkNotification.Instance.AddListener(this, CrashBox.BOX_CRASH);}

	public void onBoxCrashed(SparkEvent e)
	{
		EvtCrashData cd = (EvtCrashData)e.arg;
		if(cd.owner == Player.Instance)
		{
			increaseStatusValue();
		}
	}

}
