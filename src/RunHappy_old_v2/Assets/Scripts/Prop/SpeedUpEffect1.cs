/*
 * Dash boost for a hero. init multiplies max speed and current horizontal velocity by 1 +
 * addSpeedRatio and scales jump speed. It also adds an AutoClimb component, spawns the dash prefab
 * and a character-specific effect, flags the dash icon and schedules DestroyMe. DestroyMe grants
 * BestUsePropAddEnergy(13) before the base removal. onRemoveEffect undoes the max speed change and
 * removes the effects, AutoClimb and icon. Subclasses change addSpeedRatio and prefab paths before
 * calling base.init.
 */
using UnityEngine;
using Spark;

// 飞镖效果
public class SpeedUpEffect1 : PropEffect
{
	protected GameObject effect;
	private GameObject heroEffect;
	
	private int effectId=-1;
	private int heroEffectId=-1;
	
	/// <summary>
	/// With the default 0.75, max speed and x velocity are multiplied by 1.75, so 8 becomes 14.
	/// </summary>
	protected float addSpeedRatio=0.75f;
	/// <summary>
	/// Zero unless a subclass sets it, in which case init leaves jump speed unchanged.
	/// </summary>
	protected float addJumpSpeedRatio;
	
	protected string clientPrefab="Client/Props/dash1";
	/// <summary>
	/// Empty by default; passed to the client instantiation as the server prefab path.
	/// </summary>
	protected string serverPrefab=string.Empty;
	
	private AutoClimb autoClimb;
	protected Hero owner;
	
	public override void init (params object[] ps)
	{
		var duration=(ps.Length>0)?(float)ps[0]:3f;
		
		owner=GetComponent<Hero>();
		owner.changeMaxSpeed(1+addSpeedRatio);
		Invoke("DestroyMe",duration);
		
		owner.JumpSpeed *= 1f + addJumpSpeedRatio;
		
		var velocity=owner.cachedRigidBody2D.velocity;
		owner.cachedRigidBody2D.velocity=new Vector2(velocity.x*(1+addSpeedRatio),velocity.y);
		
		autoClimb=cachedGameObject.AddComponent<AutoClimb>();
		
		var holder=owner.currentView.SpeedHolder;
		if(SparkNetwork.isServer){
			effectId=owner.battleManager.serverBattleManger.ServerInstantiatePrefab(
				clientPrefab,Vector3.zero,networkView.viewID,2);
		}else{
			effect=RMDEMO_Client.Instance.prefabInstantiate(
				clientPrefab,serverPrefab,Vector3.zero,networkView.viewID,holder,2);
		}
		try{
			// The path is built from the character view's name; any exception in this block leaves
			// heroEffect null.
			string eftName="Client/Character/Effect/"+owner.CharacterView.name+"SpeedUp";
			if(SparkNetwork.isServer){
				heroEffectId=owner.battleManager.serverBattleManger.ServerInstantiatePrefab(eftName,Vector3.zero,networkView.viewID,
				                                                                2);
			}else{
				heroEffect=RMDEMO_Client.Instance.prefabInstantiate(eftName,string.Empty,Vector3.zero,
				                                                    networkView.viewID,holder,2);
			}
		}catch{ // for AI
			heroEffect=null;
		}
		if(owner is Player){
			// Player heroes announce the boost with true here and with false in onRemoveEffect.
			this.postNotification(ClientBattleManager.Evt2String[EvtType.OnSpeedUpEffectAdded],true);
		}
		
		owner.SetPropEffectIcon((int) Item.ItemType.prop_dashf,false,true);
		
		SparkLog.Log("Speed up applied,duration="+duration);
	}
	
	public override void DestroyMe (){
		owner.BestUsePropAddEnergy(13);
		base.DestroyMe ();
	}
	
	protected override void onRemoveEffect ()
	{
		var hero=GetComponent<Hero>();
		// Uses the same factor as init, so the max speed change is undone.
		hero.restoreMaxSpeed(1+addSpeedRatio);
		
		if(SparkNetwork.isServer){
			hero.battleManager.serverBattleManger.serverDestroyGO(effectId);
			hero.battleManager.serverBattleManger.serverDestroyGO(heroEffectId);
		}else{
			RMDEMO_Client.Instance.destroyNetworkGO(effect);
			RMDEMO_Client.Instance.destroyNetworkGO(heroEffect);
		}
		
		Destroy(autoClimb);
		
		if(hero is Player){
			this.postNotification(ClientBattleManager.Evt2String[EvtType.OnSpeedUpEffectAdded],false);
		}
		
		hero.SetPropEffectIcon((int) Item.ItemType.prop_dashf,false,false);
		
		owner.animationBroadcaster.SetAnimationBool("ViewHolder",owner.playerAnimator,"isRunFast",false);
	}
	
	public override bool canApplyWith (PropEffect otherEffect)
	{
		if(otherEffect.EffectType==PropEffectType.Hitless){
			return true;
		}
		
		// Same acceptance rule as ShieldEffect1's, except OctopusEffect4 is not listed.
		if(otherEffect is OctopusEffect1 || otherEffect is SlowDownEffect ||
		   otherEffect is MagnetEffect1 || otherEffect is OctopusEffect2 || 
		   otherEffect is OctopusEffect3 ||
		   otherEffect is PushEffect3){
			return true;
		}
		
		return false;
	}
	
	public override PropEffectType EffectType {
		get {
			return PropEffectType.Buff;
		}
	} 
	
	public override bool canStackWith (PropEffect otherEffect)
	{
		// The is test covers every subclass, so no two dash effects stack, including
		// SpeedUpCommEffect.
		if(otherEffect is SpeedUpEffect1){
			return false;
		}
		return true;
	}
}
