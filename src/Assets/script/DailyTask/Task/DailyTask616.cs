/*
 * Counts debuff effects of type 2 that Player.Instance owns and that have isDie set, mirroring
 * each count into UserData.Instance.rankTask. Effects are skipped in PVE battles or when
 * rewardPVPType is not 0.
 */
using UnityEngine;
using RalbeTia.Models;

//(516) ，被眩晕道具或者跳闸断路使用后致死，达到3次
public class DailyTask616 : DailyTaskBase 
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
		var data = (DebuffEffectData)e.arg;
		if ((data.debuffType == 2) && (data.owner == Player.Instance) && data.isDie) 
		{
			this.increaseStatusValue();
			UserData.Instance.rankTask.val = this.status.val;
		}
	}
}
