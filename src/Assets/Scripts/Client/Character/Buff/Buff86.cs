/*
 * Reports whether a missile aimed at the owner reflects, with a chance equal to the summed
 * fraction.
 */
using UnityEngine;

public class Buff86 : BattleBuffBase {
	
	private float addValue;  //增加的比例
	private Hero owner;
		
	//添加单次影响效果的buff
	public override void addToHero(Hero hero)
	{
		owner = hero;
		
	}
	
	public override void initValues(float val)
	{
		addValue+=0.01f*val;
	}
	
		
	 public bool IsMissileReflect(Hero hero){
		// Always false for any other hero. For the owner, addValue 0.25 returns true about a
		// quarter of the time, and 1 or more always returns true.
		if(hero==owner&&addValue>=Random.Range(0f,1f)){
			return true;
		}
		return false;
	}

}
