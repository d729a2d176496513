/*
 * Adds the summed value to petAttackAdd[1] once, at attachment; initValues calls made after that
 * are not reflected.
 */
using UnityEngine;

public class Buff69 : BattleBuffBase {

	private float addValue;  //增加的比例
	private Hero owner;
		
	//添加单次影响效果的buff
	public override void addToHero(Hero hero)
	{
		owner = hero;
		owner.heroAttr.petAttackAdd[1] += addValue;
	}
	
	public override void initValues(float val)
	{
		addValue += val;
	}
}
