/*
 * In BlackManFight mode only, counts shield protections of the player against one of four missile
 * hit effects. Each one adds one and mirrors progress into rankTask.
 */
using UnityEngine;

public class BlackTask3 : DailyTaskBase
{

	// Use this for initialization
	public void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, ShieldEffect1.EVENT_SHIELD_PROTECTED);
	}

	public void onShieldProtected(SparkEvent e) 
	{
        if (PVPPrepareMenu.selectedPVPType != (int)EnumPVPType.BlackManFight)
        {
            return;
        }
		// The sender is cast directly, so any other sender type throws here.
		ShieldEffect1 es1 = (ShieldEffect1)e.sender;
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
