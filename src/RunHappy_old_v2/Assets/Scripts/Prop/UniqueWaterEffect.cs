/*
 * Turns the hero into the SnowBall morph for ps[0] seconds, or HeroAttribute.SNOWBALL_DURATION by
 * default, with max speed scaled by 1.5. On a client outside PVE, the morph and unmorph are also
 * sent as RPCs stamped with the network time. ChangeSnowBallSpeed swaps the speed scale for one
 * that grows with hits. DestroySnowBall lets the snowball view break itself before the effect
 * ends.
 */
using UnityEngine;
using Spark;

// 雪球: 角色变成滚动的大雪球 (变身 SnowBall, 上面的 UniqueWater 撞倒对手), 跑得更快, 持续 duration 秒.
// 雪球撞中对手时可加速 (ChangeSnowBallSpeed); 使用道具或召唤宠物时雪球提前消失 (DestroySnowBall).
public class UniqueWaterEffect : PropEffect
{
	public static string prefabName="SnowBall";

	private const float SPEED_RATIO=1.5f;
	private const float ADD_SPEED_PER_HIT=0.1f;

	private Hero owner;
	private float speedRatio;
	private bool destroyMorphView=true;

	public override void init (params System.Object[] ps)
	{
		var duration=(ps.Length>0)?(float)ps[0]:HeroAttribute.SNOWBALL_DURATION;
		owner=GetComponent<Hero>();

		if(!SparkNetwork.isServer && !SparkSingleton<ClientBattleManager>.Instance.IsPVE){
			SparkNetworkView.clientCallRPC(networkView,"morph",prefabName,uLink.Network.timeInMillis);
		}
		owner.StartCoroutine(owner.morph(prefabName,0));

		speedRatio=SPEED_RATIO;
		owner.changeMaxSpeed(speedRatio);

		Invoke("DestroyMe",duration);
		SparkLog.Log(owner+" becomes a snow ball,duration="+duration);
	}

	/// <summary>
	/// The previous ratio is restored before the new one is applied, so scales never pile up. The
	/// result depends only on hitCount: for 3 hits the ratio is 1.5 + 3 × 0.1 = 1.8.
	/// </summary>
	public void ChangeSnowBallSpeed(int hitCount){
		owner.restoreMaxSpeed(speedRatio);
		speedRatio=SPEED_RATIO+hitCount*ADD_SPEED_PER_HIT;
		owner.changeMaxSpeed(speedRatio);
	}

	/// <summary>
	/// If the morph view holds a UniqueWater, that object destroys the snowball, and
	/// destroyMorphView is cleared so that false is passed to unMorph both here and in the RPC.
	/// </summary>
	public void DestroySnowBall(){
		UniqueWater snowBall=(owner.morphView!=null)?owner.morphView.GetComponentInChildren<UniqueWater>():null;
		if(snowBall!=null){
			snowBall.DestroySnowBall();
			destroyMorphView=false;
		}
		DestroyMe();
	}

	protected override void onRemoveEffect ()
	{
		if(owner==null){
			return;
		}
		// Restores the last ratio that was set, so any hit bonus is undone together with the base
		// 1.5.
		owner.restoreMaxSpeed(speedRatio);
		owner.StartCoroutine(owner.unMorph(0,destroyMorphView));
		if(!SparkNetwork.isServer && !SparkSingleton<ClientBattleManager>.Instance.IsPVE){
			SparkNetworkView.clientCallRPC(networkView,"unMorph",uLink.Network.timeInMillis,destroyMorphView);
		}
	}

	public override bool canApplyWith (PropEffect otherEffect)
	{
		if(otherEffect is FinishEffect){
			return false;
		}
		return true;
	}

	public override PropEffectType EffectType {
		get {
			return PropEffectType.Buff;
		}
	}

	public override bool canStackWith (PropEffect otherEffect)
	{
		if(otherEffect is UniqueWaterEffect){
			return false;
		}
		return true;
	}
}
