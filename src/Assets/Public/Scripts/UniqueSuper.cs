/*
 * Plays a break or end animation through the owner's animation broadcaster and removes this armor
 * object 0.3 or 0.5 seconds later. The server destroys it locally and tells the server battle
 * manager by serverId, while clients call the client destroy helper.
 */
using UnityEngine;

//超级装甲道具
public class UniqueSuper : SparkBehaviour {
	public Animator anim;
	public Hero owner;
	int serverId;
	public void BreakRestrict(Hero owner,int serverId){
		this.owner = owner;
		this.serverId = serverId;
		owner.animationBroadcaster.playAnimation(cachedGameObject.name,anim,"break",false);
		Invoke( "DestroyGo"  ,.3f);
		
	}

	public void DisappearRestrict(Hero owner, int serverId){
		this.owner = owner;
		this.serverId = serverId;
		owner.animationBroadcaster.playAnimation(cachedGameObject.name,anim,"end",false);
		Invoke( "DestroyGo"  ,.5f);
	}


	void DestroyGo(){


		if(SparkNetwork.isServer){
			Destroy(cachedGameObject);
			owner.battleManager.serverBattleManger.serverDestroyGO(serverId);
		}else{
			RMDEMO_Client.Instance.destroyNetworkGO(cachedGameObject);
		}
	}
}
