/*
 * Sums the horizontal distance covered while a SpeedUpEffect1 is active. The add notification
 * records the start x, and the remove notification adds end minus start to the counter.
 */
using UnityEngine;
using RalbeTia.Models;

//(508) 比赛中记录速度加成，每次比赛大于等于2000距离
public class DailyTask608 : DailyTaskBase 
{
	private float startX = 0f;
	private float endX = 0f;
	
	// Use this for initialization
	void Start () {
		NotificationCenter.DefaultCenter ().AddObserver(this, "OnSpeedUpEffectAdded");
	}

	void OnSpeedUpEffectAdded(Notification e)
	{
		try
		{
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		var effect = (SpeedUpEffect1)e.sender;
		var add = (bool)e.data;
		if( add )
		{
			startX = effect.cachedTransform.position.x;
		}
		else 
		{
			endX = effect.cachedTransform.position.x;
			// Example: start 100.0 and end 2150.7 adds 2050, since the cast truncates.
			status.val += (int)(endX - startX);
			UserData.Instance.rankTask.val = status.val;
		}
		}
		catch {}
	}
}
