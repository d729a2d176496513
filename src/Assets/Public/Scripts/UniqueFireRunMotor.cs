/*
 * Drives a running fire body. With no hero to chase it patrols left and right, switching direction
 * on each run of 1 to 4 seconds with a half to one second stop between runs. Once a hero is
 * tracked, FixedUpdate pushes it toward that hero at speed 5. Only clients collect heroes from
 * trigger enter and exit: in PVE any hero, and in PVP only heroes they own. Heroes the sibling
 * UniqueFireAttack already hit are not tracked, and removing a hero pauses movement briefly before
 * the patrol resumes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//管理污染草 道具跟踪
public class UniqueFireRunMotor : SparkBehaviour {
    const float PATROLTIME_MIN = 1f;
	const float PATROLTIME_MAX = 4f;
	const float PATROLSPEED = 2.5f;
	const float PATROL_RESTARTTIME = 1.5f;

	public Animator animator;
    public Rigidbody2D mainRigidbody;
	
	Hero trackHero; //追踪对象
	
	bool isStop;
	bool startDir;
	Vector2 newVec;

	float MaxSpeed = 5;
	

	List<Hero> trigHeros = new List<Hero>();

	void Start(){
		StartCoroutine("AutoMove");
	}

	void OnTriggerEnter2D(Collider2D other){
		Hero hero = other.GetComponent<Hero>();
		if(hero == null || SparkNetwork.isServer)
			return;
		
		if(SparkSingleton<ClientBattleManager>.Instance.IsPVE)
		{
			if(!trigHeros.Contains(hero)){
				AddHero(hero);
			}
		}
		else
		{
			if(!trigHeros.Contains(hero) && hero.networkView.isOwner)
			{
				AddHero(hero);
			}
		}
	}

	IEnumerator AutoMove () {
		// trackHero is only checked between patrol cycles, so a newly tracked hero ends the patrol
		// after the current run and pause.
		while(trackHero == null){
			isStop = false;
			float startTime = .0f;
			
			startTime = Time.time;
			startDir = !startDir;
			float moveTime = Random.Range(PATROLTIME_MIN , PATROLTIME_MAX);

			if(animator != null)
			{
				animator.Play("run");
			}
			
			yield return StartCoroutine("Moving", moveTime);
			
			float waitTime = Random.Range(.5f, 1f);
			isStop = true;
			yield return new WaitForSeconds(waitTime);
		}
		StopCoroutine("Moving");
	}
	
	IEnumerator Moving(float moveTime)
	{
		float startTime = Time.time;
		// Only the x velocity is overwritten each frame, so the vertical motion from physics is
		// kept.
		while(Time.time - startTime < moveTime)
		{
			newVec = mainRigidbody.velocity;

			if(startDir)
				newVec.x = PATROLSPEED;
			else 
				newVec.x = -PATROLSPEED;

			mainRigidbody.velocity = newVec;
			yield return null;
		}
		
		mainRigidbody.velocity = Vector3.zero;

	}
	
	IEnumerator PaursePortal()
	{
		// Stopping both coroutines by name works because both were started by name.
		StopCoroutine("AutoMove");
		StopCoroutine("Moving");

		if(animator != null)
		{
			animator.Play("scrap");
		}

		mainRigidbody.velocity = Vector3.zero;
		// After 1.5 seconds of standing still the patrol restarts, and the scrap animation plays
		// in the meantime.
		yield return new WaitForSeconds(PATROL_RESTARTTIME);
		StartCoroutine("AutoMove");
	}

	void OnTriggerExit2D(Collider2D other)
	{
		Hero hero = other.GetComponent<Hero>();
		if(hero == null || SparkNetwork.isServer)
			return;

		if(SparkSingleton<ClientBattleManager>.Instance.IsPVE)
		{
			if(trigHeros.Contains(hero)){
				RemoveHero(hero);
			}
		}
		else
		{
			if(trigHeros.Contains(hero) && hero.networkView.isOwner)
			{
				RemoveHero(hero);
			}
		}
	}
	//初始化追踪项目
	void AddHero(Hero hero){

		if(cachedTransform.parent.GetComponentInChildren<UniqueFireAttack>().IsHeroAttacked(hero))
			return;

		trigHeros.Add(hero);
		
		Spark.SparkLog.Log("hero add:" + hero + ",trackHero = " + trackHero + ",time = " + Time.time);

		if(trackHero == null)
		{
			trackHero = hero;
			if(animator != null)
			{
				animator.Play("run");
			}
		}
	}
	//从追踪列表移除对象
	public void RemoveHero(Hero hero){
		trigHeros.Remove(hero);
		// Every removal triggers the pause, even when the removed hero was not the one being
		// chased.
		StartCoroutine("PaursePortal");
		
		Spark.SparkLog.Log("hero removed:" + hero + ",trackHero = " + trackHero + ",time = " + Time.time);

		if(trackHero == hero)
		{
			// If other heroes remain in range, the nearest one by x distance takes over; otherwise
			// tracking ends.
			if(trigHeros.Count > 0)
				trackHero = GetNearestHero();
			else
				trackHero = null;
		}
	}

	
	IEnumerator PlayScrap(){
		yield return new WaitForSeconds(.1f);
		if(animator != null)
		{
			animator.Play("scrap");
		}
	}
	//获取最近距离的对象
	Hero GetNearestHero()
	{
		if (trigHeros.Count == 0)
			return null;

		Hero hero = trigHeros[0];

		// Distance is horizontal only. For example, heroes at x 3 and x -1 from a motor at x 0
		// give distances 3 and 1, so the second hero wins.
		float minDis = Mathf.Abs(hero.cachedTransform.position.x - this.cachedTransform.position.x);
		
		for(int i = 1; i < trigHeros.Count; i ++)
		{
			float algeHeroDis = Mathf.Abs(trigHeros[i].cachedTransform.position.x - this.cachedTransform.position.x);
			if(algeHeroDis < minDis){
				hero = trigHeros[i];
				minDis = algeHeroDis;
			}
		}

		return hero;
	}

	void FixedUpdate()
	{
		if(trackHero == null)
			return;

		newVec = mainRigidbody.velocity;
		
		if(trackHero.cachedTransform.position.x > cachedTransform.position.x){
			// The velocity is a fixed plus or minus MaxSpeed, with no slowing down near the
			// target.
			newVec.x = MaxSpeed;
		}else{
			newVec.x = -MaxSpeed;
		}
		
		mainRigidbody.velocity = newVec;
		
	}
	
}
