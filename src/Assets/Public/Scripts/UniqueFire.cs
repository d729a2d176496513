/*
 * Schedules its own removal fifteen seconds after Start unless AutoDestroy is off. The removal
 * goes across the network on the server and is local elsewhere.
 */
using UnityEngine;

//Npc机械猴
public class UniqueFire : SparkBehaviour ,INetworkInstantiatedCallback{
	
	public bool AutoDestroy = true;
	public void Start(){
		if(AutoDestroy)
		{
			Invoke("DestroyUniqueFire",15f);
		}
	}
	void DestroyUniqueFire(){
		if (SparkNetwork.isServer){
			DestroyNetworkObject();
		}
		else
		{
			DestroyObject();
		}
	}
	
	public void OnNetworkInst(uLink.BitStream ps){
		InitByStream(ps);
	}
	
		
	// 初始化火焰属性 持续时间 攻击值 Owner
	private void InitByStream( uLink.BitStream stream){
		// The stream must hold, in this order, the duration, the stamina attack value and the
		// owner's view id.
		UniqueFireAttack attack = gameObject.GetComponentInChildren<UniqueFireAttack>();
		attack.duration = stream.Read<float>();
		attack.StaAttackValue = stream.Read<float>();
		uLink.NetworkViewID viewId = stream.Read<uLink.NetworkViewID>();
		attack.owner = SparkExtensions.GetComponentByViewID<Hero>(this, viewId);
	}
}
