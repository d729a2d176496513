/*
 * Sets petBaseSpeed once, at attachment, to 1.5 scaled by the summed percentage. For example, val
 * 20 gives 1.8.
 */
using UnityEngine;

public class Buff74 : BattleBuffBase {

	private float addValuePer;
	
	public override void addToHero(Hero hero)
	{
		hero.heroAttr.petBaseSpeed = 1.5f * (1.0f + addValuePer);
	}
	
	public override void initValues(float val)
	{
		addValuePer += val * 0.01f;
	}
}
