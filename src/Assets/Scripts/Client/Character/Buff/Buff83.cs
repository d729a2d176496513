/*
 * Grants a speed boost once the owner has gone 5 seconds without losing stamina. The trigger start
 * schedules ActiveBuff, and each stamina drop cancels the boost and restarts the 5-second timer.
 * Subclasses override ActiveBuff and CancelBuff to swap in other effects while keeping this
 * timing. The isActived flag makes sure the boost is applied and removed at most once per cycle.
 */
using UnityEngine;

public class Buff83 : BattleBuffBase 
{
	protected Hero owner;
	protected float addPer;
	private bool isActived = false;
	
	private float oldStaPer = 1f;  //上一次蓝量百分比
	
	public override void addToHero(Hero hero)
	{
		owner = hero;
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
	}
	
	public override void initValues(float val)
	{
		addPer += val * 0.01f;
	}

	public void onPlayerTriggerStart()
	{
		Invoke("ActiveBuff",5f);
		oldStaPer = 1f;
	}
	
	void OnStaValueChange(Notification e)
	{
		StaChangeData data = (StaChangeData)e.data;
		float per = data.currentSta / data.maxSta;
		Hero hero = (Hero)e.sender;
		
		if(hero == owner)
		{
			// Only a decrease restarts the timer; a gain or an equal value just updates oldStaPer.
			// For example, 0.8 to 0.6 resets the timer, but 0.6 to 0.7 does not.
			if(per < oldStaPer)
			{
				CancelInvoke("ActiveBuff");
				Invoke("ActiveBuff",5f);
				CancelBuff();
			}
			oldStaPer = per;
		}
	}
	
	protected virtual void ActiveBuff()
	{
		if(isActived)return;
		
		owner.changeMaxSpeed(1f + addPer);
		// Also scales the current velocity by the same factor, so 0.2 makes it 1.2 times faster at
		// once.
		owner.cachedRigidBody2D.velocity *= 1f + addPer;
		
		//增加显示图标Event
		if(owner is Player)
			this.PostEvent(EvtType.OnBuffEffectAddIcon,ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddIcon],4);
		
		isActived = true;
	}
	
	protected virtual void CancelBuff()
	{
		if(!isActived)return;
		
		owner.restoreMaxSpeed(1f + addPer);
		isActived = false;
	}
}
