/*
 * Once attached, adds addValue times max stamina to the owner's stamina every second and announces
 * each change.
 */
using UnityEngine;
using System.Collections;

public class Buff68 : BattleBuffBase {
	
	private float addValue;  //增加的比例
	private Hero owner;
		
	//添加单次影响效果的buff
	public override void addToHero(Hero hero)
	{
		owner = hero;
		StartCoroutine(AddStamina());
	}
	
	public override void initValues(float val)
	{
		// Accumulates across calls, so val 5 twice gives 0.1, which is 10% of max stamina per
		// second.
		addValue += 0.01f * val;
	}
	
	private IEnumerator AddStamina()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			float add = owner.maxStamina * addValue;
			owner.Stamina += owner.maxStamina * addValue;
			owner.NotifyStaChange(add);
		}
	}
}
