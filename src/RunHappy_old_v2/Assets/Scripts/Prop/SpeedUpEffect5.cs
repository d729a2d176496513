/*
 * Wing variant of the dash that lifts the hero's view half a unit while the boost lasts. init
 * records the view's local position, raises it unless mounting and runs the base dash init. It
 * then blocks standing and grabbing and plays StayAir. One second before the end, canBack starts
 * lowering the view. Pet mount and dismount notifications drop the view to its start or lift it
 * again. onRemoveEffect snaps the view back and restores animations before the base removal.
 */
using UnityEngine;

// 翅膀
public class SpeedUpEffect5: SpeedUpEffect1{
	
	private Vector3 startPos;
	private float duration;
	
	private bool canBackStartPos=false;
	private bool canUpPos=false;
	
	public override void init (params object[] ps)
	{
		duration=(ps.Length>0)?(float)ps[0]:3f;
		
		owner=GetComponent<Hero>();
		
		addSpeedRatio=0.5f;
		clientPrefab="Client/Props/dash5";
		
		// Captured before the lift, so every reset returns to the unraised position.
		startPos=owner.viewTrans.transform.localPosition;
		
		if(!owner.mounting){
			owner.viewTrans.transform.localPosition+=Vector3.up/2;
		}
		
		base.init (ps);
		
		owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"canStand",false);
		owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"canGrab",false);
		
		if(!owner.mounting){
			owner.animationBroadcaster.playAnimation("ViewHolder",owner.playerAnimator,"StayAir",false);
		}
		
		// Fires one second before DestroyMe. The view then sinks 0.6 units per second with no
		// floor, from +0.5 to about -0.1, until onRemoveEffect resets it.
		Invoke("canBack",duration-1);
		
		NotificationCenter.DefaultCenter().AddObserver(this,"OnPetAdded");
		NotificationCenter.DefaultCenter().AddObserver(this,"OnPetRemoved");
	}
	
	private void OnPetAdded(Notification e){
		var mount=(Mount)e.sender;
		if(mount.owner==owner){
			owner.viewTrans.transform.localPosition=startPos;
		}
	}
	
	private void OnPetRemoved(Notification e){
		var mount=(Mount)e.sender;
		if(mount.owner==owner){
			canUpPos=true;
			owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"canStand",false);
			owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"canGrab",false);
			owner.animationBroadcaster.playAnimation("ViewHolder",owner.playerAnimator,"StayAir",false);
		}
	}
	
	private void canBack(){
		canBackStartPos=true;
	}
	
	void Update(){
		if(canBackStartPos){
			var localPos=owner.viewTrans.transform.localPosition;
			localPos.y-=0.6f*Time.deltaTime;
			owner.viewTrans.transform.localPosition=localPos;
		}
		if(canUpPos){
			// Rises 0.8 units per second until it is 0.5 above the start, then stops.
			if(owner.viewTrans.transform.localPosition.y<startPos.y+0.5f){
				var localPos=owner.viewTrans.transform.localPosition;
				localPos.y+=0.8f*Time.deltaTime;
				owner.viewTrans.transform.localPosition=localPos;
			}else{
				canUpPos=false;
			}
		}
	}
	
	protected override void onRemoveEffect ()
	{
		owner.viewTrans.transform.localPosition=startPos;
        if (!owner.mounting)
        {
            owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"canStand",true);
            owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"canGrab",true);
            owner.animationBroadcaster.playAnimation("ViewHolder",owner.playerAnimator,"run",false);
        }
		base.onRemoveEffect ();
	}
}
