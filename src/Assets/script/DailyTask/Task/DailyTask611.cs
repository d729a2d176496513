/*
 * Counts rank PVP wins reached less than 120 seconds after StartRaceTime, measured on uLink
 * network time. Example: a start at 50.0 and a win at 165.5 gives 115.5, which counts.
 */
using UnityEngine;
using RalbeTia.Models;

//(511) 只有在前120秒的情况下才获胜2次
public class DailyTask611 : DailyTaskBase 
{
	// Use this for initialization
	public void Start () {
		SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_RANK_WIN);
	}
	
	public void onPVPRankWin()
	{
		var duration = (float)uLink.Network.time - SparkSingleton<ClientBattleManager>.Instance.StartRaceTime;
		if (duration < 120) 
		{
			this.increaseStatusValue();
			UserData.Instance.rankTask.val = this.status.val;
		}
	}
}
