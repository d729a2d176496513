/*
 * When a Mount owned by this buff's owner is added, a Player or AI owner gets an addPer-percent
 * chance to receive the prop baseId; subclasses can override baseId.
 */
using UnityEngine;

public class Buff71 : BattleBuffBase {

	private Hero owner;
	private float addPer;
	protected virtual int baseId {
		get{return 1070;}
	}
	
	public override void addToHero(Hero hero)
	{
		owner = hero;
		NotificationCenter.DefaultCenter().AddObserver(this,"OnPetAdded");
	}

	private void OnPetAdded(Notification e)
	{
		if(((Mount)e.sender).owner == owner)
		{
			if(!((owner is Player) || (owner is AI)))
				return;
			// Random.Range with ints returns 0 to 99, so addPer 30 succeeds on rolls 0 to 29,
			// about 30%.
			if(addPer > Random.Range(0,100))
			{
				int level = 0;
				owner.trySetProp(baseId + level);
			}
		}
	}

	public override void initValues(float val){
		addPer += val;
	}
}
