/*
 * Counts rank PVP wins with no recorded death of the local player. onEffectAdd counts debuffs on
 * Player.Instance that have isDie set, outside PVE and with rewardPVPType 0. onPlayerTriggerStart
 * clears that count, and onPVPRankWin scores only while it is zero.
 */
using UnityEngine;
using RalbeTia.Models;

//(510) 排行赛，人物没有死亡赢得任意排行赛胜利
public class DailyTask610 : DailyTaskBase 
{
	/// <summary>
	/// Deaths counted since the last onPlayerTriggerStart; a win does not clear it.
	/// </summary>
	int dieCount = 0;

	// Use this for initialization
	public void Start () {
		SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_RANK_WIN);
		SparkNotification.Instance.AddListener (this, Hero.EFFECT_ADD);
		SparkNotification.Instance.AddListener (this, "onPlayerTriggerStart");
	}

	public void onPlayerTriggerStart()
	{
		this.dieCount = 0;
	}

	public void onPVPRankWin()
	{
		if (this.dieCount == 0) 
		{
			this.increaseStatusValue();
			UserData.Instance.rankTask.val = this.status.val;
		}
	}

	public void onEffectAdd(SparkEvent e)
	{
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		var data = (DebuffEffectData)e.arg;
		if ((data.target == Player.Instance) && data.isDie) {
			this.dieCount++;
		}
	}
}
