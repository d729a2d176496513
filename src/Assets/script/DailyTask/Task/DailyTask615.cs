/*
 * Counts start props whose base prop id is 1010, outside PVE and with rewardPVPType 0, mirroring
 * each count into UserData.Instance.rankTask.
 */
using UnityEngine;
using RalbeTia.Models;

//(515) 消耗1次初始火箭筒
public class DailyTask615 : DailyTaskBase 
{
	// Use this for initialization
	public void Start () { 
		SparkNotification.Instance.AddListener (this, "onPlayerGetStartProp");
	}

	public void onPlayerGetStartProp(SparkEvent e)
	{
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		int propId = (int)e.arg;
		// Comparing the base id lets several prop ids that map to 1010 count alike.
		int basePropId = PropConfigData.PropId2BasePropId (propId);
		if (basePropId == 1010) {
			this.increaseStatusValue ();
			UserData.Instance.rankTask.val = this.status.val;
		}
	}
}
