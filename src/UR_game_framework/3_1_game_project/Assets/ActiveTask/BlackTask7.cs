/*
 * Each black-shield protection whose sender's Hero is the Player adds one and mirrors progress
 * into rankTask.
 */
using UnityEngine;

public class BlackTask7 : DailyTaskBase
{

	// Use this for initialization
	public void Start() 
	{ 
		SparkNotification.Instance.AddListener(this, ShieldEffectBlackMan.EVENT_BLACK_SHIELD_PROTECTED);
	}
	
	public void onBlackShieldProtected(SparkEvent e) 
	{
		ShieldEffectBlackMan es1 = (ShieldEffectBlackMan)e.sender;
		
		Hero hero = es1.GetComponent<Hero>();
		if(hero is Player)
		{
			increaseStatusValue();
            RalbeTia.Models.UserData.Instance.rankTask.val = status.val;
		}
	}

}
