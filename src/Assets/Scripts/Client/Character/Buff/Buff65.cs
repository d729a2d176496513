/*
 * Lowers the owner's hit value while stamina sits under 30% of maximum and undoes it once stamina
 * climbs back, reacting to stamina-change notifications; isAdd makes sure the change is applied at
 * most once per dip.
 */
using UnityEngine;

public class Buff65 : BattleBuffBase 
{
	private float addValuePer;  //增加的比例
	private Hero owner;
	private bool isAdd = false;
		
	//添加单次影响效果的buff
	public override void addToHero(Hero hero)
	{
		owner = hero;
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
	}

	public override void initValues(float val)
	{
		// Stored negated. For example, val 20 gives -0.2, so entering the low-stamina state lowers
		// hitValueAdd[0] by 0.2.
		addValuePer = -val * 0.01f;
	}
	
	private void OnStaValueChange(Notification e)
	{
		StaChangeData data = (StaChangeData)e.data;
		float per = data.currentSta / data.maxSta;
		Hero hero = (Hero)e.sender;
		
		if(hero == owner)
		{
			if(per < 0.3f && !isAdd)
			{
				owner.heroAttr.hitValueAdd[0] += addValuePer;
				isAdd = true;
				//增加显示图标Event
				if(owner is Player)
					this.PostEvent(EvtType.OnBuffEffectAddIcon,ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddIcon],2);
			}
			else if(per >= 0.3 && isAdd)
			{
				owner.heroAttr.hitValueAdd[0] -= addValuePer;
				isAdd = false;
			}
		}
	}
}
