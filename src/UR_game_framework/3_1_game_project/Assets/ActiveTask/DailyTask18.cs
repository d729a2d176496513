/*
 * Counts added effects flagged isDie whose owner is the current Player instance, one each.
 */
using UnityEngine;

public class DailyTask18 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
	}
	
	public void onEffectAdd(SparkEvent e) 
	{
		DebuffEffectData de = (DebuffEffectData)e.arg;
		if(de.isDie && de.owner == Player.Instance)
		{
			increaseStatusValue();
		}
	}
}
