/*
 * On attachment, raises attackValueAdd[0] by a fixed 0.2. Each time the owner uses a prop, it
 * takes a further hurtSta of stamina. A Player owner posts an effect-init event when the trigger
 * starts.
 */
using UnityEngine;

public class Buff78 : BattleBuffBase {

	private Hero owner;
	private float hurtSta;

	public override void addToHero(Hero hero)
	{
		owner = hero;
		hero.heroAttr.attackValueAdd[0] += 0.2f;
		NotificationCenter.DefaultCenter().AddObserver(this,"OnPlayerUsePropEvt");
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
	}

	void OnPlayerUsePropEvt(Notification e)
	{
		if((Hero)e.sender == owner)
		{
			//使用道具时，去除损失的蓝量
			owner.reduceStamina(hurtSta);
		}
	}

	public override void initValues(float val)
	{
		// Overwritten, not summed, so val 10 then 5 leaves 0.05.
		hurtSta = val * 0.01f;
	}
	
	public void onPlayerTriggerStart()
	{
		if(owner is Player)
			this.PostEvent(EvtType.OnBuffEffectInit,ClientBattleManager.Evt2String[EvtType.OnBuffEffectInit],0);
	}
}
