/*
 * Multiplies the owner's base power by 1 plus a stamina-scaled bonus. On each stamina change it
 * restores the previous multiplier before applying the new one.
 */
using UnityEngine;

public class Buff67 : BattleBuffBase 
{
	private float addValue;  //增加的比例
	private Hero owner;
	private float oldRation;
		
	//添加单次影响效果的buff
	public override void addToHero(Hero hero)
	{
		owner = hero;
		hero.changeBasePower(1.0f + addValue);
		oldRation = 1.0f + addValue;
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
	}
	
	public override void initValues(float val)
	{
		if (0.01f * val > addValue)
		{
			addValue = 0.01f * val;
		}
	}
	
	private void OnStaValueChange(Notification e)
	{
		StaChangeData data = (StaChangeData)e.data;
		float per = data.currentSta / data.maxSta;
		Hero hero = (Hero)e.sender;
		
		if(hero == owner)
		{
			// The restore must use the exact ratio applied last. For example, with addValue 0.4 at
			// 25% stamina, the new ratio is 1.1.
			owner.restoreBasePower(oldRation);
			oldRation = 1.0f + addValue * per;
			owner.changeBasePower(oldRation);
		}
	}
}
