/*
 * Counts rank PVP wins when the local player started with exactly four buffs. onPlayerInitBuffs
 * stores the size of the Player's buff list, and a qualifying win clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;

//(513) 4个增益赢得任意排行赛胜利
public class DailyTask613 : DailyTaskBase 
{
	int buffCount = 0;

	public void Start () {
		SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_RANK_WIN);
		SparkNotification.Instance.AddListener (this, "onPlayerInitBuffs"); 
	}

    public void onPlayerInitBuffs(SparkEvent e)
    {
		if (e.sender is Player) 
		{
			var buffs = (System.Collections.Generic.List<int>)e.arg;
			this.buffCount = buffs.Count;
        }
	}

	public void onPVPRankWin()
	{
		if (this.buffCount == 4) 
		{
			this.increaseStatusValue ();
			UserData.Instance.rankTask.val = this.status.val;
			// Cleared so that a later win needs a newly stored buff count of 4.
			this.buffCount = 0;
		}
	}
}
