/*
 * When the trigger starts, adds 0.2 attack and a 1.2 base-power factor, and starts draining
 * stamina every half second while the owner is in the Run state. A Player owner also posts
 * effect-init events 0 and 4.
 */
using UnityEngine;
using System.Collections;

public class Buff88 : BattleBuffBase {

	private const float ATTACK_ADD = 0.2f;
	private const float SPEED_ADD = 0.2f;
	
	private Hero owner;
	private float addPer;
	
	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
	}
	
	public override void initValues(float val)
	{
		addPer = val * 0.01f;
	}

	public void onPlayerTriggerStart()
	{
		StartCoroutine(reduceSta());
		owner.heroAttr.attackValueAdd[0] += ATTACK_ADD;
		owner.changeBasePower(1f + SPEED_ADD);
		if(owner is Player)
		{
			this.PostEvent(EvtType.OnBuffEffectInit,ClientBattleManager.Evt2String[EvtType.OnBuffEffectInit],0);
			this.PostEvent(EvtType.OnBuffEffectInit,ClientBattleManager.Evt2String[EvtType.OnBuffEffectInit],4);
		}
	}

	IEnumerator reduceSta()
	{
		// Half of addPer per 0.5 s tick. For example, val 10 passes 0.05 to reduceStamina on every
		// tick spent running.
		float reduceVal = addPer * 0.5f;
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			if(owner.RunStatus == Hero.HeroRunStatus.Run)
				owner.reduceStamina(reduceVal);
		}
	}
}
