/*
 * Sums the horizontal distance the local player travels while mounted, in non-PVE races with
 * rewardPVPType 0. OnPetAdded records the start x, and OnPetRemoved adds the covered span.
 * OnPlayerFinishGame adds the span still open at the finish and sets gameFinish, so a later
 * dismount adds nothing more.
 */
using UnityEngine;
using RalbeTia.Models;

//(518) 比赛中乘坐坐骑加速，快速通过赛道
public class DailyTask618 : DailyTaskBase 
{
	private float startX = 0f;
	private float endX = 0f;
	/// <summary>
	/// Set at the finish and not cleared in this class, so after it every dismount is ignored for
	/// the rest of this object's life.
	/// </summary>
	private bool gameFinish = false;
	/// <summary>
	/// True between a mount and its dismount; tells OnPlayerFinishGame whether a span is still
	/// open.
	/// </summary>
	private bool petMounted = false;
	
	// Use this for initialization
	void Start () {
		NotificationCenter.DefaultCenter ().AddObserver(this, "OnPetAdded");
		NotificationCenter.DefaultCenter ().AddObserver(this, "OnPetRemoved");
		NotificationCenter.DefaultCenter ().AddObserver(this, "OnPlayerFinishGame");
	}

	void OnPetAdded(Notification e)
	{
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		var hero = ((Mount)e.sender).owner;
		if (hero is Player) 
		{
			startX = hero.cachedTransform.position.x;
			petMounted = true;
		}
	}

	void OnPetRemoved(Notification e)
	{
		if( gameFinish )
		{
			return;
		}
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		var hero = ((Mount)e.sender).owner;
		if (hero is Player) 
		{
			endX = hero.cachedTransform.position.x;
			petMounted = false;
			status.val += (int)(endX - startX);
			UserData.Instance.rankTask.val = this.status.val;
		}
	}

	void OnPlayerFinishGame(Notification e)
	{
		if (PVPPrepareMenu.rewardPVPType != 0) 
		{
			return;
		}
		if( SparkSingleton<ClientBattleManager>.Instance.IsPVE )
		{
			return;
		}
		this.gameFinish = true;
		if( !petMounted )
		{
			return;
		}
		endX = Player.Instance.cachedTransform.position.x;
		status.val += (int)(endX - startX);
		UserData.Instance.rankTask.val = this.status.val;
	}
}
