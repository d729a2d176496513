/*
 * Walker bird that lengthens the skill window to 2.5 s and makes the stun deal damage from the
 * owner's missile attack value.
 */
using UnityEngine;

/// <summary>
/// 行者鸡
/// </summary>
public class Bird3 : Bird2
{
	protected override float SkillTime
	{
		get { return 2.5f; }
	}
	
	public override void HitHero(Hero hero)
	{
		AttackSt atk = new AttackSt();
		atk.attackRation = 1;
		atk.attackValue = owner.heroAttr.MissileAttackValue;
		atk.owner = owner;
		
		hero.setPropEffect("StunEffect", atk, 1.5f);
		PlayHitEffect();
	}
}
