/*
 * Standard missile: after the base launch it plays the missile sound for player owners and posts
 * EVENT_USE_MISSILE with the owner.
 */
using UnityEngine;
using Spark;

public class propMissile1 : propMissileBase
{
	public static string EVENT_USE_MISSILE = "onUseMissile";
	public override void useProp()
	{
		base.useProp();
		if (missileOwner is Player)
			AudioManager.Instance.PlaySound(AudioManager.SoundType.missile);
		this.PostEvent(EVENT_USE_MISSILE, EVENT_USE_MISSILE, missileOwner);
	}
	
	public override PropType propType {
		get{
			return PropType.Missile;
		}
	}

	public override int propId
	{
		get
		{
			// Reports the first entry of the owner's BattlePropList as this prop's ID.
			return missileOwner.heroAttr.BattlePropList[0];
		}
	}
}
