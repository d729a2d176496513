/*
 * Keeps Buff83's timing but adds addPer to attackValueAdd[0] instead of speed, tracked with its
 * own isActived flag.
 */
using UnityEngine;

public class Buff84 : Buff83 {
	
	private bool isActived = false;

	protected override void ActiveBuff()
	{
		if(isActived)return;
		
		owner.heroAttr.attackValueAdd[0] += addPer;
		
		isActived = true;
		
		//增加显示图标Event
		if(owner is Player)
			this.PostEvent(EvtType.OnBuffEffectAddIcon,ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddIcon],0);
	}
	
	protected override void CancelBuff()
	{
		if(!isActived)return;
		
		owner.heroAttr.attackValueAdd[0] -= addPer;
		isActived = false;
	}
}
