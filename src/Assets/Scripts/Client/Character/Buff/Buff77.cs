/*
 * Stores val as a fraction and exposes it through AddRation; attaching does nothing here. For
 * example, val 15 gives 0.15.
 */
using UnityEngine;

public class Buff77 : BattleBuffBase {
	
	private float addRation;
	
	public float AddRation
	{
		get{
			return addRation;
		}
	}
	
	public override void addToHero(Hero hero)
	{
	}

	public override void initValues(float val){
		addRation = val * 0.01f;
	}
}
