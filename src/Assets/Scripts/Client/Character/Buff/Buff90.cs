/*
 * Reflects part of the owner's latest stamina loss onto whichever hero applies an effect to the
 * owner. Stamina-change notifications record the most recent change in fraction. An effect-add
 * event that targets the owner then drains the source in proportion to that drop.
 */
using UnityEngine;

public class Buff90 : BattleBuffBase {

	private Hero owner;
	private float addPer;
	private float reduceSta;
	private GameObject effect;
	
	private float oldStaPer = 1f;  //上一次蓝量百分比
	
	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
		effect = Resources.Load<GameObject>("Client/Character/Effect/BuffEffect90").Clone();
	}
	
	public void onPlayerTriggerStart()
	{
		effect.setParent(owner.currentView.ShieldHolder,1f);
	}
	
	public override void initValues(float val)
	{
		addPer += val * 0.01f;
	}
	
	void OnStaValueChange(Notification e)
	{
		StaChangeData data = (StaChangeData)e.data;
		float per = data.currentSta / data.maxSta;
		Hero hero = (Hero)e.sender;
		
		if(hero == owner)
		{
			// Negative after a drop: 0.8 to 0.6 stores -0.2. After a gain it is positive.
			reduceSta = per - oldStaPer;
			oldStaPer = per;
		}
	}
	
	public void onEffectAdd(SparkEvent e)
	{
		DebuffEffectData data = (DebuffEffectData)e.arg;
		// The local owner is the effect's source, while this.owner is the buff holder.
		Hero owner = data.owner;
		if(data.target == this.owner && owner != null)
		{
			// A positive value means the last change was a gain, so an error is logged and nothing
			// is reflected.
			if(reduceSta > 0)
			{
				Spark.SparkLog.LogError("reduceSta err:" + reduceSta);
				return;
			}
			// Example: a -0.2 drop, owner max 100 and addPer 0.5 give 10, so a source with max 200
			// is passed 0.05.
			float reduceValue = -reduceSta * this.owner.maxStamina * addPer;
			owner.reduceStamina(reduceValue / owner.maxStamina,10);
		}
	}
}
