/*
 * Dash variant that can hover. Fly zeroes gravity and vertical speed. FixedUpdate pushes right
 * while flying and cancels the flight on the ground or while climbing, and removal restores
 * gravity.
 */
using UnityEngine;

// 飞镖4，天使，上天后毫不减速
public class SpeedUpEffect4 : SpeedUpEffect1{
	private bool isFlying=false;
	private Animator anim;
	
	public override void init (params System.Object[] ps)
	{
		addSpeedRatio=0.5f;
		clientPrefab="Client/Props/dash4";
		base.init (ps);
		if(effect!=null){
			// effect exists only on clients, so anim stays null on the server and the wing
			// animations are skipped there.
			anim=effect.GetComponentInChildren<Animator>();
		}
	}
	
	public void Fly(){
		owner.cachedRigidBody2D.gravityScale=0;
		owner.cachedRigidBody2D.velocity=owner.cachedRigidBody2D.velocity.x*Vector2.right;
		isFlying=true;
		if(anim!=null){
			owner.animationBroadcaster.playAnimation(effect.name,anim,"wing");
		}
	}
	
	public void CancelFly(){
		owner.cachedRigidBody2D.gravityScale=owner.InitGravityScale;
		// The end animation plays only when leaving an actual flight.
		if(anim!=null && isFlying){
			owner.animationBroadcaster.playAnimation(effect.name,anim,"end");
		}
		isFlying=false;
	}
	
	public void FixedUpdate(){
		if(owner.IsOnGround || owner.Climbing){
			CancelFly();
		}
		if(isFlying){
			cachedRigidBody2D.AddForce(Vector2.right*0.3f);
		}
	}
	
	protected override void onRemoveEffect ()
	{
		base.onRemoveEffect();
		CancelFly();
	}
	
}
