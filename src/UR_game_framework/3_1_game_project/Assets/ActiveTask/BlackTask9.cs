/*
 * Counts black-man fly protections of the player against one of four missile hit effects. Unlike
 * the shield task, this is not limited by PVP mode. Progress is mirrored into rankTask.
 */
using UnityEngine;

public class BlackTask9 : DailyTaskBase
{

	// Use this for initialization
	public void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, BlackManFlyEffect.EVENT_BLACK_FLY_PROTECTED);
	}
	
	public void onBlackFlyProtected(SparkEvent e) 
	{
		// The sender cast throws for any other sender type. pe is null if the argument is of
		// another type.
		BlackManFlyEffect es1 = (BlackManFlyEffect)e.sender;
		EvtPropEffectAddData pe = e.arg as EvtPropEffectAddData;
		Hero hero = es1.GetComponent<Hero>();
		if(hero is Player && isPropMissile(pe.addEffect))
		{
			increaseStatusValue();
            RalbeTia.Models.UserData.Instance.rankTask.val = status.val;
		}
	}
	
	bool isPropMissile(PropEffect addEffect)
	{
		return addEffect is MissileHitEffect1 ||
				addEffect is MissileHitEffect2 ||
				addEffect is MissileHitEffect3 ||
				addEffect is MissileHitEffect5;
	}
	
}
