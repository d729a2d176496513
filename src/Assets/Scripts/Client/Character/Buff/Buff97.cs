/*
 * Scales attackValueAdd[0] with the owner's skill value. Each skill-value notification sets the
 * bonus to the percentage times addValuePer and applies only the difference from the last bonus.
 */
using UnityEngine;

public class Buff97 : BattleBuffBase 
{
	private float addValuePer;  //增加的比例
	private Hero owner;
	private float oldValue;
		
	//添加单次影响效果的buff
	public override void addToHero(Hero hero)
	{
		owner = hero;
		NotificationCenter.DefaultCenter().AddObserver(this,"OnSkillValueChange");
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
	}
	
	private void OnSkillValueChange(Notification e)
	{
		// e.data is a percentage. With addValuePer 0.4, a value of 50 gives a 0.2 bonus, and a
		// later 25 adds -0.1.
		float data = (float)e.data * 0.01f;
		Hero hero = (Hero)e.sender;
		if(hero == owner)
		{
			float newAdd = data * addValuePer;
			owner.heroAttr.attackValueAdd[0] += newAdd - oldValue;
			oldValue = newAdd;
		}
	}
	
	public override void initValues(float val)
	{
		// Keeps the largest value seen across calls, so val 40 then 30 leaves 0.4.
		if (0.01f * val > addValuePer)
		{
			addValuePer = val * 0.01f;
		}
	}
	
	public void onPlayerTriggerStart()
	{
		if(owner is Player)
			this.PostEvent(EvtType.OnBuffEffectInit,ClientBattleManager.Evt2String[EvtType.OnBuffEffectInit],0);
	}
}
