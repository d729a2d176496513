/*
 * When an effect-add event reports isDie with this owner as the event owner, adds addPer of max
 * stamina to stamina.
 */
using UnityEngine;

public class Buff80 : BattleBuffBase 
{
	private Hero owner;
	private float addPer;

	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
	}
	
	public override void initValues(float val)
	{
		// Summed, so val 10 and 5 give 0.15; with max stamina 200, that adds 30.
		addPer += val * 0.01f;
	}
	
	public void onEffectAdd(SparkEvent e)
	{
		DebuffEffectData data = (DebuffEffectData)e.arg;
		
		if(data.isDie && data.owner == owner)
		{
			//对方杀死我，添加比例的兰
			float add = addPer * owner.maxStamina;
			owner.Stamina += add;
		}
	}
}
