/*
 * Slows a hero for a set time. init scales max speed and current horizontal speed by 1 - ration
 * and shows the slow visuals; onRemoveEffect restores the same factor.
 */
using UnityEngine;

public class SlowDownEffect : DebuffEffect
{
	private Hero owner;
	private float ration;
	
	public override void init (params object[] ps)
	{
		var duration=(ps.Length>0)?(float)ps[0]:1f;
		// ps[1] is read unconditionally, so init needs two float arguments even though ps[0] has a
		// default. Example: ration 0.3 gives factor 0.7, so x velocity 10 becomes 7.
		ration=(float)ps[1];
		
		owner=GetComponent<Hero>();
		owner.changeMaxSpeed(1-ration);
		Invoke("DestroyMe",duration);
		
		if(owner.effectManger!=null){
			owner.effectManger.PlaySpeedDown();		
		}
		owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"isRunSlow",true);
		
		var velocity=owner.cachedRigidBody2D.velocity;
		owner.cachedRigidBody2D.velocity=new Vector2(velocity.x*(1-ration),velocity.y);
	}
	
	protected override void onRemoveEffect ()
	{
		owner.restoreMaxSpeed(1-ration);
		if(owner.effectManger!=null){
			owner.effectManger.StopSpeedDown();		
		}
		owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"isRunSlow",false);
	}

	public override DebuffEffectType DebuffType {
		get {
			return DebuffEffectType.None;
		}
	}
}
