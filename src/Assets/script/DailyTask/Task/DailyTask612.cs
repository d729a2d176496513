/*
 * Counts rank PVP wins when HeroConfigData.IsGirl accepts the config id of the current hero,
 * mirroring each count into UserData.Instance.rankTask.
 */
using UnityEngine;
using RalbeTia.Models;

//(512) 女角色赢得任意排行赛胜利
public class DailyTask612 : DailyTaskBase 
{
	// Use this for initialization
	public void Start () {
		SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_RANK_WIN);
	}
	
	public void onPVPRankWin()
	{
		if (HeroConfigData.IsGirl (UserData.Instance.CurrentHero.configID)) 
		{
			this.increaseStatusValue();
			UserData.Instance.rankTask.val = this.status.val;
		}
	}
}
