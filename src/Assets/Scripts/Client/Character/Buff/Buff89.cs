/*
 * Whenever an effect-add event targets the owner and has a source hero, slows that source's max
 * speed by the factor 1 - addPer for 3 seconds. It also plays the source's slow-down effect and
 * run-slow animation, and undoes all of these afterwards. Each hit enqueues its source and
 * schedules one CancelSpeedDown, so overlapping slows end in first-in, first-out order, even
 * across different heroes. A shield effect object is cloned at attachment and parented under the
 * owner's view when the trigger starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class Buff89 : BattleBuffBase {

	private Hero owner;
	private float addPer;
	private Hero effectOwner;
	private Queue<Hero> pendingOwners = new Queue<Hero>();
	private GameObject effect;
	
	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
		effect = Resources.Load<GameObject>("Client/Character/Effect/BuffEffect89").Clone();
	}
	
	public void onPlayerTriggerStart()
	{
		effect.setParent(owner.currentView.ShieldHolder,1f);
	}
	
	public override void initValues(float val)
	{
		addPer += val * 0.01f;
	}
	
	public void onEffectAdd(SparkEvent e)
	{
		DebuffEffectData data = (DebuffEffectData)e.arg;
		// With a null source, nothing is slowed or queued.
		if(data.target == owner && data.owner != null)
		{
			effectOwner = data.owner;
			effectOwner.changeMaxSpeed(1 - addPer);
			pendingOwners.Enqueue(effectOwner);
			if(effectOwner.effectManger != null)
			    effectOwner.effectManger.PlaySpeedDown();
			if(effectOwner.animationBroadcaster != null)
				effectOwner.animationBroadcaster.SetAnimationBool("ViewHolder", effectOwner.playerAnimator, "isRunSlow", true);
			Invoke("CancelSpeedDown",3f);
		}
	}
	
	void CancelSpeedDown()
	{
		// Each scheduled call dequeues exactly one source, and every Invoke uses the same 3 s
		// delay, so the oldest slow ends first. For example, addPer 0.3 slows with factor 0.7 and
		// restores with the same 0.7.
		effectOwner = pendingOwners.Dequeue();
		effectOwner.restoreMaxSpeed(1 - addPer);
		if(effectOwner.effectManger != null)
		    effectOwner.effectManger.StopSpeedDown();
		if(effectOwner.animationBroadcaster != null)
			effectOwner.animationBroadcaster.SetAnimationBool("ViewHolder", effectOwner.playerAnimator, "isRunSlow", false);
	}
}
