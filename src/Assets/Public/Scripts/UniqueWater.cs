/*
 * A snowball attached under a hero; Start walks up the parent chain to find that owning hero. Each
 * non-friendly hero tagged Player that it touches is hit once: by the server for AI targets, by a
 * PVE client for anyone, and by a PVP client only for heroes it owns. A hit applies a one-second
 * snowball effect using the owner's unique attack value and posts a hit event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


//雪球逻辑
public class UniqueWater : SparkBehaviour {
	

	private const float scalePercent = 0.15f;
	
	public Hero owner;
	public static string EVENT_HIT_BY_SNOWBALL = "onHitBySnowBall";
	
	//超值暴击
	[HideInInspector]
	public int snowBallAttackCount = 0;
	
	List<Hero> hitHeros = new List<Hero>();
	// Use this for initialization
	void Start () {
		Transform trans = cachedTransform.parent;
		while(trans != null && trans.GetComponent<Hero>() == null){
			trans = trans.parent;
		}
		if(trans != null){
			owner = trans.GetComponent<Hero>();
		}
	}

	public void DestroySnowBall(){
		StartCoroutine(Disappear());
	}

	IEnumerator Disappear(){
		Animator animator = GetComponentInChildren<Animator>();
		if(animator != null){
			animator.Play("disappear");
		}
		yield return new WaitForSeconds(.3f);
		Destroy(cachedGameObject);
	}

	void OnTriggerEnter2D(Collider2D other){
		Hero hero = other.GetComponent<Hero>() as Hero;
		if(hero == null || other.tag != "Player")
			return;
		
		if(owner.IsFriend(hero))
			return ;
		
		if(SparkNetwork.isServer )
		{
			if(!hitHeros.Contains(hero) && hero is AI)
			{
				hitHero(hero);
			}
		}
		else
		{
			if(SparkSingleton<ClientBattleManager>.Instance.IsPVE)
			{
				if(!hitHeros.Contains(hero))
				{
					hitHero(hero);		
				}
				
				
			}
			else
			{
				if(!hitHeros.Contains(hero) && hero.networkView.isOwner)
				{
					hitHero(hero);
				}
			}
		}
	}
	
	void hitHero(Hero hero)
	{
		//spark雪球超级暴击补丁
		if(snowBallAttackCount < 3)
		{
			// While the owner has Buff1002, each of the first three hits raises the count, speeds
			// the snowball up through the owner's UniqueWaterEffect and enlarges it.
			if(owner.GetComponent<Buff1002>() != null)
			{
				snowBallAttackCount ++ ;
				owner.GetComponent<UniqueWaterEffect>().ChangeSnowBallSpeed( snowBallAttackCount );              
                SnowBallScale();
			}
		}
		
		float uniqueAtkValue = owner.heroAttr.UniqueAttackValue;
		AttackSt st = new AttackSt(uniqueAtkValue, 1, owner);
		hero.setPropEffect("SnowBallEffect", st,1f);
		hitHeros.Add(hero);

        SparkNotificationExtension.PostEvent(this, EVENT_HIT_BY_SNOWBALL, EVENT_HIT_BY_SNOWBALL, new ConditionType105.PropInfo(owner, hero, 0));
	}
	
	public void SnowBallScale() 
	{
		// Each counted hit adds 15 percent, so after 3 hits the scale is 1 + 3 × 0.15 = 1.45.
		float scale = 1+ snowBallAttackCount*scalePercent;
		Vector3 vec = new Vector3(scale, scale, scale);
		transform.localScale = vec;
	}	
}
