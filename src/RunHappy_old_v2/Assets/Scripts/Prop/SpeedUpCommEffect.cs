/*
 * A plain speed boost. init replaces the base init: it scales max and horizontal speed by 1 +
 * ration without prefabs, AutoClimb or icon, and onRemoveEffect only restores max speed.
 */
using UnityEngine;


// 通用加速效果
public class SpeedUpCommEffect : SpeedUpEffect1{
	private float ration;
	
	public override void init (params object[] ps)
	{
		// ps[1] must be a float; ration 0.2 turns x velocity 10 into 12.
		var duration=(ps.Length>0)?(float)ps[0]:1f;
		ration=(float)ps[1];
		
		owner=GetComponent<Hero>();
		owner.changeMaxSpeed(1+ration);
		Invoke("DestroyMe",duration);
		
		var velocity=owner.cachedRigidBody2D.velocity;
		owner.cachedRigidBody2D.velocity=new Vector2(velocity.x*(1+ration),velocity.y);
	}
	
	protected override void onRemoveEffect ()
	{
		owner.restoreMaxSpeed(1+ration);
	}
	
	public override bool canStackWith (PropEffect otherEffect)
	{
		if(otherEffect is SpeedUpCommEffect){
			return false;
		}
		return true;
	}
}
