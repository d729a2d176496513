/*
 * Listens for prop-use notifications. When the owner uses a propSpeed1 prop, it applies
 * ShieldEffectBreak with the duration from initValues.
 */
using UnityEngine;


public class Buff99 : BattleBuffBase
{
	private float duration;
	private Hero owner;

	public override void addToHero(Hero hero)
	{
		owner = hero;
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerUsePropEvt");
	}

	public override void initValues(float val)
	{
		duration = val;
	}


	// sender : Player
	// data:int - this Player's skillID
    private void OnPlayerUsePropEvt(Notification e)
    {
        Hero sender = (Hero)e.sender;
        int skillType = (int)e.data;
		// The prop lookup runs for every sender, before the owner check.
		PropBase skillAction = sender.CurrentProp[skillType];

		if (sender == owner && skillAction is propSpeed1)
		{
			owner.setPropEffect("ShieldEffectBreak", new object[] { duration });
		}
	}
}
