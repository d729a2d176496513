/*
 * A short burst flight for a hero. init blocks items, control and pet mounting, spawns an appear
 * effect and hides the hero view and tail. It adds AutoClimb with force 10 and multiplies max
 * speed and velocity by speedRation; DestroyMe runs after DestroyTime. onRemoveEffect destroys the
 * appear effect, spawns the world effect from prefabPath2, restores flags and visibility, and
 * resets velocity.
 */
using UnityEngine;
using Spark;

public class UniqueFlyEffect : HitLessEffect
{
	protected Hero owner;
	private AutoClimb autoclimb;	
	
	// for mount
	private int heroViewLayer;
	
	// effect on hero
	private int serverAppearId=-1;
	private GameObject clientAppearGo;	

	protected string prefabPath="Client/Props/fly_uniqueLocal";
	protected string prefabPath2="Client/Props/fly_uniqueWorld";
	
	/// <summary>
	/// Lifetime in seconds, 0.5 by default.
	/// </summary>
	protected float DestroyTime=0.5f;
	/// <summary>
	/// Speed multiplier; restoreMaxSpeed and the exit velocity divide it back out.
	/// </summary>
	protected float speedRation=20;
	

	public override void init (params object[] ps)
	{
		owner=GetComponent<Hero>();
		Invoke("DestroyMe",DestroyTime);
		
		owner.CanUseItem=false;
		owner.Controllable=false;
		owner.CanMountPet=false;
		
		// appear effect
		if(SparkNetwork.isServer && owner is AI){
			serverAppearId=owner.battleManager.serverBattleManger.ServerInstantiatePrefab(prefabPath,
				Vector3.zero,owner.networkView.viewID,6);
		}else{
			clientAppearGo=RMDEMO_Client.Instance.prefabInstantiate(prefabPath,string.Empty,
				Vector3.zero,owner.networkView.viewID,owner.WandHolder,6);
		}

		if(owner.mounting){
			// The mounted view's layer is saved so onRemoveEffect can show it again on that layer.
			heroViewLayer=owner.CharacterView.layer;
			SparkLog.Log(this+",heroViewLayer="+LayerMask.LayerToName(heroViewLayer));
		}
		owner.ShowHeroView(false);
		owner.EnableTail(false);
		
		autoclimb=owner.cachedGameObject.AddComponent<AutoClimb>();
		autoclimb.ClimbForce=10f;
		
		owner.changeMaxSpeed(speedRation);
		// Leftward motion is multiplied by -20, so both components flip sign: (-2, 1) becomes (40,
		// -20).
		if(owner.cachedRigidBody2D.velocity.x<0){
			owner.cachedRigidBody2D.velocity*=-speedRation;
		}else{
			owner.cachedRigidBody2D.velocity*=speedRation;
		}
	}
	
	protected override void onRemoveEffect ()
	{
		if(serverAppearId!=-1){
			owner.battleManager.serverBattleManger.serverDestroyGO(serverAppearId);
		}
		if(clientAppearGo!=null){
			RMDEMO_Client.Instance.destroyNetworkGO(clientAppearGo);
		}
		
		// The world effect is not stored, so nothing here destroys it.
		if(!string.IsNullOrEmpty(prefabPath2)){
			if(SparkNetwork.isServer){
				owner.battleManager.serverBattleManger.ServerInstantiatePrefab(prefabPath2,
				                                                Vector3.zero,owner.networkView.viewID,6);
			}else{
				RMDEMO_Client.Instance.prefabInstantiate(prefabPath2,string.Empty,
				                                         Vector3.zero,owner.networkView.viewID,owner.WandHolder,6);
			}
		}
		
		owner.CanUseItem=true;
		owner.Controllable=true;
		owner.CanMountPet=true;
		
		owner.ShowHeroView(true);
		if(owner.mounting){
			owner.CharacterView.transform.ShowGameObject(LayerMask.LayerToName(heroViewLayer));
		}
		
		owner.EnableTail(true);
		
		Destroy(autoclimb);
		
		owner.restoreMaxSpeed(speedRation);
		// Exit speed is fixed at 10 to the right, and y is divided back by speedRation, so 40
		// becomes 2.
		var velocity=new Vector2(10f,0);
		velocity.y=owner.cachedRigidBody2D.velocity.y/speedRation;
		owner.cachedRigidBody2D.velocity=velocity;
	}
	
	public override bool canApplyWith (PropEffect otherEffect)
	{
		return true;
	}
	
	public override PropEffectType EffectType {
		get {
			return PropEffectType.Buff;
		}
	} 
	
	public override bool canStackWith (PropEffect otherEffect)
	{
		if(otherEffect is UniqueFlyEffect){
			return false;
		}
		return true;
	}
}
