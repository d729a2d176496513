/*
 * In BlackManFight mode, counts added effects that are deaths by black-hat catch, owned by the
 * player, on a black-man target. Progress is mirrored into rankTask.
 */
using UnityEngine;

public class BlackTask8 : DailyTaskBase
{

	// Use this for initialization
	public void Start() 
	{ 
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
	}
	
	public void onEffectAdd(SparkEvent e) 
	{
        if (PVPPrepareMenu.selectedPVPType != (int)EnumPVPType.BlackManFight)
        {
            return;
        }
		DebuffEffectData de = (DebuffEffectData)e.arg;
        if (de.debuffType == (int)EnumDebuffType.CatchedByBlackHat && de.isDie && de.owner is Player && de.target.IsBlackMan)
		{
			increaseStatusValue();
            RalbeTia.Models.UserData.Instance.rankTask.val = status.val;
		}
	}

}
