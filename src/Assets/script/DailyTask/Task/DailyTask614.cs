/*
 * Counts the local player's use of a prop that is a propMissile2, outside PVE and with
 * rewardPVPType 0. The notification data is the slot index into Player.Instance.CurrentProp.
 */
using UnityEngine;
using RalbeTia.Models;

//(514) 使用飞弹加速
public class DailyTask614 : DailyTaskBase 
{
	// Use this for initialization
	public void Start () {
		NotificationCenter.DefaultCenter ().AddObserver(this, "OnPlayerUsePropEvt");
	}
	
	void OnPlayerUsePropEvt(Notification e)
	{
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		var hero = (Hero)e.sender;
		if (hero == Player.Instance) 
		{
			int index = (int)e.data;
			var prop = Player.Instance.CurrentProp[index];
			if (prop is propMissile2) 
			{
				this.increaseStatusValue ();
				UserData.Instance.rankTask.val = this.status.val;
			}
		}
	}
}
