/*
 * Adds 3 minus finishOrder, clamped to 0..3, per rank PVP result. First place (order 0) adds 3,
 * order 2 adds 1, and order 3 or worse adds 0.
 */
using UnityEngine;
using RalbeTia.Models;

//(517) 每次比赛获得不少于3次排行榜
public class DailyTask617 : DailyTaskBase 
{
	// Use this for initialization
	public void Start () {
		SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_RANK);
	}

	public void onPVPRankFinished(SparkEvent e)
	{
		MatchDataExtra matchDataExtra = (MatchDataExtra)e.arg;
		int num = 3 - matchDataExtra.finishOrder;
		num = Mathf.Clamp(num , 0 , 3 );
		status.val += num;
		this.isValueChanged = true;
		UserData.Instance.rankTask.val = this.status.val;
	}
}
