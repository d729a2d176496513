/*
 * Applies a one-time fire effect to each non-friendly hero that enters its trigger, and the hit
 * list keeps a hero from being struck twice. Who applies the hit depends on role: the server
 * handles AI targets, a PVE client handles everyone, and a PVP client handles only heroes it owns.
 * After a hit the hero is taken off the sibling run motor's tracking list.
 */
using UnityEngine;
using System.Collections.Generic;

//Npc机械猴 单个火焰属性
public class UniqueFireAttack : SparkBehaviour {
	
	public Transform explodeEffect;//对象降低被携带的效果
	public float duration = 0; //持续时间
	public float StaAttackValue; //降低体力
	public Hero owner;
	
	List<Hero> hitHeros = new List<Hero>();
	
	
	void OnTriggerEnter2D(Collider2D other){
		Hero hero = other.GetComponent<Hero>() as Hero;
		if (hero == null)
		{
			return;
		}
		
		if(owner != null)
			if(owner.IsFriend(hero)){
				return;
			}
		
		if(SparkNetwork.isServer)
		{
			if(!hitHeros.Contains(hero) && hero != owner)
			{
				// On the server only AI heroes are hit here, while other heroes are left to the
				// client branch, which requires ownership in PVP.
				if(hero is AI)
				{
					AttackHero(hero);
					if(!(owner is AI))
					{
						owner.NetWorkSetMiniCam(hero.networkView.viewID);
					}
				}
			}
		}
		else
		{
			if(SparkSingleton<ClientBattleManager>.Instance.IsPVE)
			{
				if(!hitHeros.Contains(hero))
					{
						AttackHero(hero);
						if(owner is Player)
						{
							SparkSingleton<MiniCameraManager>.Instance.request(hero,0);
							SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.bomb);
						}
					}
			}
			else
			{
				if(!hitHeros.Contains(hero) && hero.networkView.isOwner)
				{
					AttackHero(hero);
					if(!(owner is AI))
					{
						owner.NetWorkSetMiniCam(hero.networkView.viewID);
					}
				}
			}
		}
		
		cachedTransform.parent.GetComponentInChildren<UniqueFireRunMotor>();
	}
	
		
	void AttackHero(Hero hero)
	{
		// The effect duration passes through the target's prop defence, so the same fire can last
		// a different time on each hero.
		float dura = hero.heroAttr.GetPropDefenceByAddtion(duration,PropType.Unique);
		AttackSt st = new AttackSt(StaAttackValue,1,owner);
		hero.setPropEffect("UniqueFireEffect", st,dura);
		if(explodeEffect != null)
		{
			// Deactivating and then reactivating restarts the explosion effect even if it is
			// already showing.
			explodeEffect.gameObject.SetActive(false);
			explodeEffect.gameObject.SetActive(true);
		}
		hitHeros.Add(hero);
		cachedTransform.parent.GetComponentInChildren<UniqueFireRunMotor>().RemoveHero(hero);
	}
	
	public void AddHero(Hero hero)
	{
		hitHeros.Add(hero);
	}
	
	public bool IsHeroAttacked(Hero hero)
	{
		return hitHeros.Contains(hero);
	}
}
