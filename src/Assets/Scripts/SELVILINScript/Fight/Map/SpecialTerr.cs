/*
 * Base for terrain pieces that act on heroes. It keeps the list of heroes already affected, plays
 * a shared terrain effect at a hero, and decides whether this machine should handle a hero. A hero
 * qualifies only if this side controls it: AI on the server, or owned heroes on a PVP client. It
 * must also carry none of the listed knockdown, capture or push effect components.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialTerr : SparkBehaviour
{
	/// <summary>
	/// Event key that subclasses post when a speed-up is used.
	/// </summary>
	public static object EVENT_USE_SPEEDUP = new object();
	
    protected List<Hero> heros = new List<Hero>();
	
	protected virtual void PlayEffect(Hero hero)
	{
		string effectPath = "Client/Character/Effect/SpecailTerr";
		GameObject go = Resources.Load<GameObject>(effectPath).Clone();
		go.SetPosition(hero.transform.position);
		
		if( null != hero.effectManger )
		    hero.effectManger.PlaySpecailTerr();
	}
	
	protected bool CanSpecialTerrAdd(Hero hero)
	{
		// 本地事先预判一下
		if (SparkNetwork.isServer)
		{
			if (!(hero is AI))
				return false;
		}
		
		// In PVE the ownership check is skipped, so the client handles every hero.
		if( null != ClientBattleManager.Instance && !ClientBattleManager.Instance.IsPVE)
		{
			if (!hero.networkView.isOwner)
				return false;
		}
		
		if (hero.GetComponent<DieEffect>() != null) //击落中不处理特殊地形
			return false;
		
		if (hero.GetComponent<MissileHitEffectBase>() != null) //击落中不处理特殊地形
			return false;
		
		if (hero.GetComponent<MissileHitEffect2>() != null) //击落中不处理特殊地形
			return false;
		
		if (hero.GetComponent<MissileHitEffect3>() != null) //击落中不处理特殊地形
			return false;
		
		if (hero.GetComponent<MissileHitEffect5>() != null) //击落中不处理特殊地形
			return false;
		
		if (hero.GetComponent<MorphEffect1>() != null) //被囚中不处理特殊地形
			return false;
		
		if (hero.GetComponent<PushEffect4>() != null) //被推中不处理特殊地形
			return false;
		
		if (hero.GetComponent<BlackManCatchingEffect>() != null) //被大黑手囚禁中不处理特殊地形
			return false;
		
		if (hero.GetComponent<CatchedByBlackManEffect>() != null) //拉人中不处理特殊地形
			return false;
		
		return true;
	}
}
