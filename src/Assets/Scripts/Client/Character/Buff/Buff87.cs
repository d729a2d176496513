/*
 * The first time the owner's stamina fraction falls below addPer, adds 0.2 to attackValueAdd[0]
 * and multiplies base power by 1.2. Nothing here removes these or clears isActived, so this fires
 * once. A Player owner posts icon event 4, then icon event 0 three seconds later.
 */
using UnityEngine;
using System.Collections;

public class Buff87 : BattleBuffBase {
	
	private const float ATTACK_ADD = 0.2f;
	private const float SPEED_ADD = 0.2f;
	
	private Hero owner;
	private float addPer;
	
	private bool isActived = false;

	public override void addToHero(Hero hero)
	{
		owner = hero;
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
	}

	public override void initValues(float val)
	{
		// Used as a threshold. For example, val 25 activates once stamina drops under 25% of max.
		addPer = val * 0.01f;
	}

	void OnStaValueChange(Notification e)
	{
		StaChangeData data = (StaChangeData)e.data;
		float per = data.currentSta / data.maxSta;
		Hero hero = (Hero)e.sender;
		
		if(hero == owner && per < addPer && !isActived)
		{
			isActived = true;
			owner.heroAttr.attackValueAdd[0] += ATTACK_ADD;
			owner.changeBasePower(1f + SPEED_ADD);
			if(owner is Player)
				StartCoroutine(ShowEffect());
		}
	}
	
	IEnumerator ShowEffect()
	{
		this.PostEvent(EvtType.OnBuffEffectAddIcon,ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddIcon],4);
		yield return new WaitForSeconds(3f);
		this.PostEvent(EvtType.OnBuffEffectAddIcon,ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddIcon],0);
	}
}
