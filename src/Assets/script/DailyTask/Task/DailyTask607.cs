/*
 * Counts treasure box events whose arg, cast to Hero, is a Player, mirroring each count into
 * UserData.Instance.rankTask. Events are skipped in PVE battles or when rewardPVPType is not 0.
 */
using UnityEngine;
using RalbeTia.Models;

//(507) 每次比赛获得大于等于3个宝箱
public class DailyTask607 : DailyTaskBase 
{
	// Use this for initialization
	void Start () {
		SparkNotification.Instance.AddListener (this, CrashBoxItem.EVENT_GET_TREASUREBOX);
	}

	public void onPlayerGetTreasureBox(SparkEvent e)
	{
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		var box = (Hero)e.arg;
		if (box is Player) 
		{
			this.increaseStatusValue();
			UserData.Instance.rankTask.val = this.status.val;
		}
	}
}
