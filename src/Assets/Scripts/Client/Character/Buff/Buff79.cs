/*
 * Each time the owner uses a missile prop, sets the slot-1 prop attack ratio and control bonuses
 * from the distance to the missile target, replacing the earlier values.
 */
using UnityEngine;

public class Buff79 : BattleBuffBase {

	private Hero owner;
	private float oldAttRation;
	private float oldControlAbs;
	public override void addToHero(Hero hero)
	{
		owner = hero;
		NotificationCenter.DefaultCenter().AddObserver(this,"OnPlayerUsePropEvt");
	}
	
	void OnPlayerUsePropEvt(Notification e)
	{
		if((Hero)e.sender == owner)
		{
			int type = (int)e.data;
			// e.data is the prop slot index into CurrentProp.
			PropBase prop = owner.CurrentProp[type];
			if(prop is propMissile1)
			{
				Hero target = ((propMissile1)prop).MissileTarget;
				Vector3 position = target.cachedTransform.position - owner.cachedTransform.position;
				float distance = position.magnitude;
				// Capped at 100 units. A target 40 away gives 0.4 for both bonuses, and one 250
				// away gives 1.0.
				if(distance > 100)
					distance = 100;
				float value = distance * 0.01f;
				float control = distance * 0.01f;
				// Subtracting the stored old value first leaves only the latest distance-based
				// bonus applied.
				owner.heroAttr.propAttackAddRation[1] -= oldAttRation;
				owner.heroAttr.propAttackAddRation[1] += value;
				oldAttRation = value;
				owner.heroAttr.controlAddValue[1] -= oldControlAbs;
				owner.heroAttr.controlAddValue[1] += control;
				oldControlAbs = control;
			}
		}
	}
	
	public override void initValues(float val)
	{
	}
}
