/*
 * Counts debuff-type-7 effects on the local player in non-PVE battles whose reward PVP type is 0,
 * and copies the running count into the user's rank task.
 */
using UnityEngine;
using RalbeTia.Models;

//(506) 排行赛，被使用定身道具后自己不死连续3次
public class DailyTask606 : DailyTaskBase 
{
	// Use this for initialization
	void Start () {
		SparkNotification.Instance.AddListener (this, Hero.EFFECT_ADD);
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
		// Assumes every EFFECT_ADD argument is a DebuffEffectData.
		var data = (DebuffEffectData)e.arg;
		if ((data.debuffType == 7) && (data.target == Player.Instance)) 
		{
			this.increaseStatusValue ();
			// Keeps the rank task in step with each increment.
			UserData.Instance.rankTask.val = this.status.val;
		}
	}
}
