/*
 * Mounts a hero on a cannon ball. init blocks standing and grabbing, plays the Mount animation and
 * creates the ball; onRemoveEffect reverses this and calls GetOffCannon with the ball's network
 * id. On the server the ball is tracked by ballID, and a local server-side ball object is made
 * only when AI is in the battle. On clients the ball is a GameObject under the shield holder.
 */
using UnityEngine;
using Spark;

// 站在炮顶上的道具
public class SitOnCannonEffect : PropEffect
{
	private Hero hero;
	
	private GameObject ballGo;

	private string clientCannonBall="Client/Mechanism/cannonBall";
	private string serverConnonBall="Server/Mechanism/cannonBall";

	private int ballID=-1;
	
	public override void init (params System.Object[] ps)
	{
		hero=GetComponent<Hero>();
		hero.animationBroadcaster.SetAnimationBool("ViewHolder",hero.playerAnimator,"canStand",false);
		hero.animationBroadcaster.SetAnimationBool("ViewHolder",hero.playerAnimator,"canGrab",false);

		hero.animationBroadcaster.playAnimation("ViewHolder",hero.playerAnimator,"Mount",false);
		
		if(SparkNetwork.isServer){
			if(hero.battleManager.serverBattleManger.isAIInBattle){
				// Only this branch gives the server a real ball object, so on the server the
				// CannonBall link below is made only when AI is present.
				ballGo=Resources.Load<GameObject>(serverConnonBall).Clone();
				ballGo.setParent(hero.cachedTransform,1f);
			}
			ballID=hero.battleManager.serverBattleManger.ServerInstantiatePrefab(
			    clientCannonBall,Vector3.zero,networkView.viewID,1);
		}else{
			ballGo=RMDEMO_Client.Instance.prefabInstantiate(clientCannonBall,serverConnonBall,
			Vector3.zero,networkView.viewID,hero.currentView.ShieldHolder,1);
		}

		if(ballGo!=null){
			ballGo.GetComponent<CannonBall>().AttachHero=hero;
		}
		
		// AI heroes dismount automatically after one second.
		if(hero is AI){
			Invoke("DestroyMe",1f);
		}
	}
	
	protected override void onRemoveEffect ()
	{
		hero.animationBroadcaster.SetAnimationBool("ViewHolder",hero.playerAnimator,"canStand",true);
		hero.animationBroadcaster.SetAnimationBool("ViewHolder",hero.playerAnimator,"canGrab",true);
		
		hero.animationBroadcaster.playAnimation("ViewHolder",hero.playerAnimator,"run",false);
		
		if(ballGo!=null){
			ballGo.GetComponent<CannonBall>().DeattachFromHero();
		}

		if(SparkNetwork.isServer){
			hero.GetOffCannon(ballID);
		}else{
			// Clients look up the ball's network id and skip GetOffCannon when it is -1.
			var cannonID=RMDEMO_Client.Instance.GetNetworkId(ballGo);
			if(cannonID!=-1){
			   hero.GetOffCannon(cannonID);
			}
		}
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
		return true;
	}
}
