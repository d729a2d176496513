/*
 * Ties an attack bonus to the owner's stamina fraction. Attaching applies the full bonus; after
 * that, each stamina-change notification swaps the last applied amount for addValuePer times the
 * current fraction.
 */
using UnityEngine;

public class Buff66 : BattleBuffBase 
{
	private float addValuePer;  //增加的比例
	private Hero owner;
	private float oldValue;
		
	//添加单次影响效果的buff
	public override void addToHero(Hero hero)
	{
		owner = hero;
		hero.heroAttr.attackValueAdd[0] += addValuePer;
		oldValue = addValuePer;
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
	}
	
	public override void initValues(float val)
	{
		// Keeps the largest value seen across calls, so val 30 then 20 leaves 0.3.
		if (0.01f * val > addValuePer)
		{
			addValuePer = val * 0.01f;
		}
	}
	
	private void OnStaValueChange(Notification e)
	{
		StaChangeData data = (StaChangeData)e.data;
		float per = data.currentSta / data.maxSta;
		Hero hero = (Hero)e.sender;
		
		if(hero == owner)
		{
			// Removing oldValue first keeps only one scaled bonus in the total. With 0.3 at half
			// stamina, the bonus becomes 0.15.
			owner.heroAttr.attackValueAdd[0] -= oldValue;
			float newAdd = addValuePer * per;
			owner.heroAttr.attackValueAdd[0] += newAdd;
			oldValue = newAdd;
		}
	}
}
