/*
 * Counts rank PVP wins in which Player.Instance.mounting is true at the moment the win event
 * arrives, mirroring the count into UserData.Instance.rankTask.
 */
using UnityEngine;
using RalbeTia.Models;

//(509) 有坐骑赢得任意排行赛胜利
public class DailyTask609 : DailyTaskBase 
{
	// Use this for initialization
	public void Start () {
		SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_RANK_WIN);
	}
	
	public void onPVPRankWin()
	{
		if (Player.Instance.mounting) 
		{
			this.increaseStatusValue();
			UserData.Instance.rankTask.val = this.status.val;
		}
	}
}
