/*
 * Manages three fireballs circling a holder point. When a hero other than the owner first enters
 * the trigger, ActiveAttack starts repeating every 1.5 seconds. Each round picks the horizontally
 * nearest enemy within 6 units, preferring heroes not yet hit, and launches one orbiting ball as a
 * TrackHeroInTime that applies a ghost fire effect on arrival. The object destroys itself when the
 * last ball is used. Otherwise, after 15 seconds it either turns the remaining balls into stamina
 * for an owner with Buff1007 or simply disappears.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//幽灵火球得到的体力报酬
public class UniqueGhost : SparkBehaviour ,INetworkInstantiatedCallback {
	
	public Transform[] m_RotateObj;  //火球数组
	public GameObject m_TrackBall;   //球
	public int ServerGoId;           //物体标识符
	
	GameObject firePerent;           //旋转父节点
	GhostFireEffectAddSpeed addSpeedComp; //给Hero添加移动速度组件
	Vector3 newPos;
	private float RotateRadius = 1f;   //旋转圆半径
	private float RotateSpeed = 5f;    //旋转速度
	private int ObjCount = 3;		   //火球数量
	/// <summary>
	/// This equals 2π/3, which spaces three balls evenly; updateRotateBall recomputes it as balls
	/// are spent.
	/// </summary>
	private float OffSetAngle = 2.0943952f;         //每只火球间隔角度
	float t;        //计数器T取得当前帧间隙
	public Hero owner { get; set; }

	private float DestroyTime { get; set; }    //火球消失时间
	bool isAbosort;
	bool isTriged;                 //是否已经触发
	UISlider sli;

	//被触发列表
	List<Hero> attackedHeros = new List<Hero>();

	//记录火球想对应的对象
	Dictionary<GameObject,Hero> fireBall2Hero = new Dictionary<GameObject,Hero>();
	
	void Start() 
	{
		DestroyTime = 15f;
		m_TrackBall.SetActive(false);

		firePerent = SparkExtensions.FindChild(cachedGameObject ,"fireHolder");
		Invoke("GhostFireReturnStamia", DestroyTime);
		// Only Player or AI owners register for Hero.EFFECT_ADD notifications.
		if(owner is Player || owner is AI)
		{
			SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
		}

	}
  
	public void onEffectAdd(SparkEvent e)
	{
		DebuffEffectData arg = (DebuffEffectData)e.arg;

		// The boost needs a move-speed debuff placed by this owner on a target strictly to the
		// owner's right, and the owner must have Buff1006. The speed component is added once and
		// reused afterwards.
		if(arg.owner != this.owner)
			return ;
		if(arg.debuffType != (int)PropType.MOVE_SPEED)
			return;
		if(arg.target.transform.position.x <= arg.owner.transform.position.x)
			return;
		if(arg.owner.GetComponent<Buff1006>() == null)
			return ;
        if(arg.owner.GetComponent<GhostFireEffectAddSpeed>() == null)
		{
			addSpeedComp = arg.owner.gameObject.AddComponent<GhostFireEffectAddSpeed>();
		}
		else
		{
			addSpeedComp = arg.owner.GetComponent<GhostFireEffectAddSpeed>();
		}
		addSpeedComp.addSpeed(arg.owner);

	}
	
	
	void Update() {
		// t grows by 5 radians per second, so each ball completes a circle in about 1.26 seconds
		// on the local x–z plane.
		t += RotateSpeed* Time.deltaTime;
		
		for(int i = 0;i < ObjCount; i++)
		{
			newPos.x = Mathf.Sin(t+i*OffSetAngle) *RotateRadius;
			newPos.z = Mathf.Cos(t+i*OffSetAngle) *RotateRadius;
		    m_RotateObj[i].localPosition = newPos;
		}
	}
	void ActiveAttack()
	{
		//计算两个RANGE吧
		float attachRound = 6;
		List<Hero> heros = null;
		if (SparkNetwork.isServer)
		{
			heros = owner.battleManager.Heros;
		}
		else
		{
			heros = SparkSingleton<ClientBattleManager>.Instance.Heros;
		}
		heros = owner.RemoveFriends(heros);
		
		List<Hero> nextHeros = heros.FindAll(delegate(Hero s)
		                                         {
			return (Mathf.Abs(s.cachedTransform.position.x - cachedTransform.position.x ) <= attachRound) && s != owner;
		});
		
		// Heroes already hit are removed from a copy, so heroes not yet touched are chosen first.
		// If every nearby hero was already hit, the nearest one is hit again.
		List<Hero> nearestHeros = new List<Hero> (nextHeros);
		for(int i = 0; i < attackedHeros.Count; i ++)
		{
			nearestHeros.Remove(attackedHeros[i]);
		}
		
		if(nearestHeros.Count > 0)
		{
			Hit(GetMiniDisTarget(nearestHeros));
		}
		else
		{
			if(nextHeros.Count > 0)
				Hit( GetMiniDisTarget(nextHeros) );
		}
	}
	
	private Hero GetMiniDisTarget(List<Hero> heros)
	{
		Hero target = heros[0];
		// Starting at 10000 lets any closer hero replace the first entry, so the list must be
		// non-empty; both callers check this before calling.
		float nextRange = 10000f;
		for(int i = 0; i < heros.Count; i ++)
		{
			float nextRange1 = Mathf.Abs(heros[i].cachedTransform.position.x - cachedTransform.position.x );
			if(nextRange1 < nextRange){
				target = heros[i];
				nextRange = nextRange1;
			}
		}
		
		return target;
	}
	
	
	void OnTriggerEnter2D(Collider2D other)
	{
		// isTriged makes the first qualifying entry start the repeating attack, and later entries
		// are ignored.
		if(isTriged)
			return ;
		Hero hero = other.GetComponent<Hero>() as Hero;
		if(hero == null)
			return;
		else
		{
			if(hero == owner)
			{
				return;
			}
			else if(hero != null)
			if(!attackedHeros.Contains(hero))
			{
				InvokeRepeating("ActiveAttack", 0,1.5f);
				isTriged = true;
			}
		}
	}
	
	void Hit(Hero target)
	{
		if(!attackedHeros.Contains(target))
			attackedHeros.Add(target);
		
		// The last ball in the array is the one launched and destroyed, so the indexes below the
		// new ObjCount stay valid for Update.
		Transform goTrans = m_RotateObj[ObjCount - 1];
		GameObject go = SparkExtensions.Clone(m_TrackBall ,goTrans.position ,Quaternion.identity);
		Destroy(goTrans.gameObject);
		go.SetActive(true);
		TrackHeroInTime track = go.GetComponent<TrackHeroInTime>();
		track.StartTrack(target ,OnTrackFinish);
		// The map lets OnTrackFinish find the target from the ball that reports arrival.
		fireBall2Hero.Add(go,target);
		updateRotateBall();
		
		if(owner is Player)
		{
			SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.ghost);
		}
	}
	
	void OnTrackFinish(GameObject trackBall)
	{
		Hero target = fireBall2Hero[trackBall];
		Destroy(trackBall);
		if (SparkNetwork.isServer)
		{
			if(target is AI)
				Attack(target);
		}
		else
		{
			if(target.networkView.isOwner || SparkSingleton<ClientBattleManager>.Instance.IsPVE)
				Attack(target);
		}
		
	}
	
	void Attack(Hero target)
	{
		float time = 3f;
		AttackSt st = new AttackSt(0 , 1, owner);
		// The 3 second base duration is adjusted by the target's prop defence.
		time = target.heroAttr.GetPropDefenceByAddtion(time,PropType.Unique);
		target.setPropEffect("GhostFireEffect", st,time);

		if(target is Player)
		{
			SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.ghost);
		}
	}
	
	//更新旋转球
	void updateRotateBall() 
	{
		//火球数量减一
		ObjCount --;
		// With 3 balls, one launch leaves 2 and the spacing becomes π. At 1 ball the spacing is
		// left unchanged, and at 0 the object is destroyed.
		if(ObjCount > 1)
		{
			OffSetAngle =(2*Mathf.PI)/ObjCount;	
		}
		if(ObjCount == 0)
		{
			DestroyObject();
		}
	}
	
	void GhostFireReturnStamia()
	{
		if(owner.GetComponent<Buff1007>() != null)
		{
			if(ObjCount>0) 
			{
				StartCoroutine("AbsorbFire");
			}
		}
		else
			DestroyObject();
	}

	IEnumerator AbsorbFire()
	{
		//吸收动画：先1.0秒的缩放动画，再静止0.5秒，然后0.5秒缩放至消失。  后静止0.5秒。
		bool isScale = false;
		bool AbsorbFireSuccess = false;

		float scale=0.0f;
		float startTime= Time.time;
		
		while(!AbsorbFireSuccess)
		{
			//缩放放大  1.0 - 2.0
			if(!isScale)
			{
				// Lerp clamps its fraction, so the scale reaches exactly 2 one second in. It then
				// pauses for 0.5 seconds and shrinks to 0 over another 0.5 seconds.
				scale = Mathf.Lerp(1f,2f,(Time.time - startTime)/1f);
				firePerent.transform.localScale =new Vector3(scale, scale, scale);
				if(scale == 2f)
				{
					//静止
					yield return new WaitForSeconds(0.5f);
					
					//缩放消失 变成黑点点 
					isScale = true;
					startTime = Time.time;
				}
				yield return null;
			}
			else
			{
				scale = Mathf.Lerp(2f,0.0f,(Time.time - startTime)/0.5f);
				firePerent.transform.localScale = new Vector3(scale, scale, scale);
				if(scale == 0.0f)
				{
					//缩放消失
					AbsorbFireSuccess = true;
				}
				yield return null;
			}
			yield return null;
		}

		
		// Each remaining ball gives 10 percent, so two balls left pass 0.2 to addStaPercent.
		float addPercent = ObjCount * 0.1f;
		if(owner is Player || owner is AI)
		{
			owner.addStaPercent(addPercent);
		}

		if(owner.effectManger != null){
			owner.effectManger.PlayAddSta();
		}
		
		DestroyObject();
	}

	public void OnNetworkInst(uLink.BitStream ps){

		// The instantiation stream carries only the owner's view id.
		uLink.NetworkViewID viewId = ps.Read<uLink.NetworkViewID>();
		owner = SparkExtensions.GetComponentByViewID<Hero>(this, viewId);
	}
}
