/*
 * When an effect-add event reports isDie with this owner as the event owner, adds addPer to
 * attackValueAdd[0] for 10 seconds. Each such event schedules its own removal, so overlapping
 * boosts stack.
 */
using UnityEngine;

public class Buff82 : BattleBuffBase 
{
	private Hero owner;
	private float addPer;

	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
	}
	
	public override void initValues(float val)
	{
		addPer += val * 0.01f;
	}
	
	public void onEffectAdd(SparkEvent e)
	{
		DebuffEffectData data = (DebuffEffectData)e.arg;
		
		if(data.isDie && data.owner == owner)
		{
			owner.heroAttr.attackValueAdd[0] += addPer;
			Invoke("CancelAttackUp",10f);
			//增加显示图标Event
			if(owner is Player)
				this.PostEvent(EvtType.OnBuffEffectAddIcon,ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddIcon],0);
		}
	}
	void CancelAttackUp()
	{
		// Subtracts the current addPer, which must match the value that was added.
		owner.heroAttr.attackValueAdd[0] -= addPer;
	}
}
