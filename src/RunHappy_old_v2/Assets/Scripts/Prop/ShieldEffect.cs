/*
 * Timed shields that react to harmful effects landing on their own hero. ShieldEffect1.init reads
 * a duration, creates the shield visual, starts a countdown checked every frame and subscribes to
 * OnPropEffectAdd. On the server the visual is tracked by a network id; on clients it is a
 * GameObject under the hero's shield holder. Each Debuff added to the owning hero may lengthen the
 * countdown, posts a protection event, grants bonus energy during the first second and plays
 * feedback. Subclasses override that handler and set the prefab path and tween flag before calling
 * base.init, and onRemoveEffect removes whichever visual exists and clears the icon.
 */
using UnityEngine;
using System.Collections;
using Spark;

// 对抗：护盾1与不良效果相消，持续时间3秒
public class ShieldEffect1 : HitLessEffect
{
	/// <summary>
	/// Client-side shield instance; stays null on the server, which tracks the shield through
	/// shieldLocalId instead.
	/// </summary>
	protected GameObject shieldLocal;
	protected Hero owner;
	/// <summary>
	/// Total seconds already added by AddDurationTimeByBuff, used to cap further extensions.
	/// </summary>
	private float sumAdd;

	/// <summary>
	/// -1 means no server-side instance exists, so onRemoveEffect skips the server destroy call.
	/// </summary>
	protected int shieldLocalId=-1;

	private float durationTime=3;

	/// <summary>
	/// Subclasses overwrite this and isTweenShield before calling base.init, because InitShield
	/// reads them during that call.
	/// </summary>
	protected string shieldPrefab="Client/Props/shield1";

	protected bool isTweenShield=true;

	/// <summary>
	/// True only for the first second after init, until DisableBestUseProp clears it; while true,
	/// each blocked debuff grants BestUsePropAddEnergy(14).
	/// </summary>
	protected bool isBestUseProp=true;

	public static string EVENT_SHIELD_PROTECTED="onShieldProtected";
	
	private void InitShield(){
		var holder=owner.currentView.ShieldHolder;
		if(SparkNetwork.isServer){
		    shieldLocalId=owner.battleManager.serverBattleManger.ServerInstantiatePrefab(
		        shieldPrefab,Vector3.zero,networkView.viewID,1,null);
		}else{
			// The client instance is parented to the hero's shield holder; with tweening on it
			// grows from scale 0 to 1 over 0.5 seconds.
			shieldLocal=RMDEMO_Client.Instance.prefabInstantiate(shieldPrefab,string.Empty
			                                                     ,Vector3.zero,networkView.viewID,holder,1);	
			if(isTweenShield){
				shieldLocal.transform.localScale=Vector3.zero;
				TweenScale.Begin(shieldLocal,0.5f,Vector3.one);	
			}
		}
	}
	
	public override void init (params System.Object[] ps)
	{
		// ps[0] must be a boxed float when present; with no arguments the shield lasts 3 seconds.
		durationTime=(ps.Length>0)?(float)ps[0]:3f;
		owner=GetComponent<Hero>();
		InitShield();
		
		StartCoroutine(WaitForDestroy());
		Invoke("DisableBestUseProp",1f);
		
		// The notification name matches the virtual OnPropEffectAdd handler, which subclasses
		// override to change the reaction.
		NotificationCenter.DefaultCenter().AddObserver(this,"OnPropEffectAdd");
		owner.SetPropEffectIcon((int) Item.ItemType.prop_shield1f,false,true);
	}

	/// <summary>
	/// durationTime is compared on every frame rather than read once, so seconds added after init
	/// still count. Example: a 3 s shield gets 1 s added at 2 s elapsed and is destroyed at 4 s.
	/// </summary>
	private IEnumerator WaitForDestroy(){
		float startTime=Time.time;
		while(Time.time<startTime+durationTime){
			yield return null;
		}
		DestroyMe();
	}

	private void DisableBestUseProp(){
		isBestUseProp=false;
	}
	
	protected override void onRemoveEffect ()
	{
		// Only the instance created for this side exists, so each teardown branch is guarded.
		if(shieldLocal!=null){
			RMDEMO_Client.Instance.destroyNetworkGO(shieldLocal);
		}
		if(shieldLocalId!=-1){
			owner.battleManager.serverBattleManger.serverDestroyGO(shieldLocalId);
		}		
		owner.SetPropEffectIcon((int) Item.ItemType.prop_shield1f,false,false);
	}
	
	public override bool canApplyWith (PropEffect otherEffect)
	{
		// Any Hitless effect may coexist, plus the listed effect classes; every other effect is
		// refused.
		if(otherEffect.EffectType==PropEffectType.Hitless){
			return true;
		}

        if (otherEffect is OctopusEffect1 || otherEffect is SlowDownEffect ||
            otherEffect is MagnetEffect1 || otherEffect is OctopusEffect2 || otherEffect is OctopusEffect3 ||
            otherEffect is OctopusEffect4 || otherEffect is PushEffect3)
        {
            return true;
        }
        return false;
	}

	public override PropEffectType EffectType {
		get {
			// Reports Buff to other effects' checks even though the class derives from
			// HitLessEffect.
			return PropEffectType.Buff;
		}
	}

	public override bool canStackWith (PropEffect otherEffect)
	{
		// The is test matches subclasses too, so no two shields of any ShieldEffect type stack.
		if(otherEffect is ShieldEffect1){
			return false;
		}
		return true;
	}

	protected virtual void OnPropEffectAdd(Notification e){
		var data=(EvtPropEffectAddData)e.data;
		Hero hero=(Hero)e.sender;

		// Only debuffs added to this shield's own hero count; notifications about other heroes are
		// ignored.
		if(data.addEffect.EffectType==PropEffectType.Debuff && hero==owner){
			AddDurationTimeByBuff();
			// This base handler posts the notification data, while most subclasses post the shield
			// itself.
			SparkNotificationExtension.PostEvent(this,EVENT_SHIELD_PROTECTED,EVENT_SHIELD_PROTECTED, data);

			if(isBestUseProp){
				owner.BestUsePropAddEnergy(14);
			}
			if(shieldLocal!=null){
				shieldLocal.GetComponent<Animator>().Play("hit");
			}
			// PlaySound's parameter hides the owner field; it receives the Hero on this
			// GameObject.
			PlaySound(GetComponent<Hero>());
		}
	}

	protected virtual void PlaySound(Hero owner){
		// Audio plays only for Player heroes.
		if(owner is Player){
			SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.shield);
		}
	}

	protected void AddDurationTimeByBuff(){
		// No Buff119 on the hero means no extension.
		var buffAddTime=owner.GetComponent<Buff119>();
		if(buffAddTime==null){
			return;
		}
		
		// The cap is checked before adding, so the last step can go past 3: with AddTime 2 the
		// totals are 2, then 4, then no more.
		if(sumAdd>=3){
			return;
		}
		sumAdd+=buffAddTime.AddTime;
		durationTime+=buffAddTime.AddTime;
	}
}

// 对抗：护盾2
public class ShieldEffect2 : ShieldEffect1{
	
	/// <summary>
	/// Limits the Shield2SpeedUp effect to at most once per second; NextEffectCountDown reopens the
	/// gate.
	/// </summary>
	private bool canShieldSpeedUpAdd=true;

	public override void init (params object[] ps)
	{
		// Set before base.init because InitShield reads the prefab path there.
		shieldPrefab="Client/Props/shield2";
		base.init (ps);
	}
	
	protected override void OnPropEffectAdd (Notification e)
	{
		var data=(EvtPropEffectAddData)e.data;
		Hero hero=(Hero)e.sender;
		
		if(data.addEffect.EffectType==PropEffectType.Debuff && hero==owner){
			AddDurationTimeByBuff();
			
			SparkNotificationExtension.PostEvent(this,ShieldEffect1.EVENT_SHIELD_PROTECTED,
			                                     ShieldEffect1.EVENT_SHIELD_PROTECTED,this);
			if(canShieldSpeedUpAdd){
				// Applies the effect named Shield2SpeedUp with argument 0.5 to the owner.
				owner.setPropEffect("Shield2SpeedUp",0.5f);
				canShieldSpeedUpAdd=false;
				StartCoroutine(NextEffectCountDown());
			}

			if(isBestUseProp){
				owner.BestUsePropAddEnergy(14);
			}
			
			PlaySound(GetComponent<Hero>());
		}
	}
	
	private IEnumerator NextEffectCountDown(){
		yield return new WaitForSeconds(1f);
		canShieldSpeedUpAdd=true;
	}
}

// 带有免疫技能的盾牌
public class ShieldEffect3 : ShieldEffect1{
	
	public override void init (params object[] ps)
	{
		shieldPrefab="Client/Props/shield3";
		base.init (ps);
	}
	
	protected override void OnPropEffectAdd (Notification e)
	{
		var data=(EvtPropEffectAddData)e.data;
		Hero hero=(Hero)e.sender;
		
		if(data.addEffect.EffectType==PropEffectType.Debuff && hero==owner){
			AddDurationTimeByBuff();
			SparkNotificationExtension.PostEvent(this,ShieldEffect1.EVENT_SHIELD_PROTECTED,
			                                     ShieldEffect1.EVENT_SHIELD_PROTECTED,this);

			PlaySound(GetComponent<Hero>());

			if(isBestUseProp){
				owner.BestUsePropAddEnergy(14);
			}

			// Assumes every Debuff-type effect is a DebuffEffect. The extra energy is the owner's
			// hurt energy for that debuff type, scaled by the attack's attackRation.
			var debuffEffect=(DebuffEffect) data.addEffect;
			var addEnergy=owner.CalcHurtAddEnergy(debuffEffect.DebuffType);
			addEnergy*=data.attackSt.attackRation;
			owner.addEnergy(addEnergy,1);
			
			// shieldLocal exists only on clients, so the hit flash starts there only.
			if(!SparkNetwork.isServer){
				StartCoroutine(shieldHitByDebuff());	
			}
			
		}
	}
	
	private IEnumerator shieldHitByDebuff(){
		// Shows the shield's hit child for one second, then hides it.
		var hit=shieldLocal.transform.FindChild("hit");
		hit.gameObject.SetActive(true);
		yield return new WaitForSeconds(1f);
		hit.gameObject.SetActive(false);
	}
	
}

// 带有金币的盾牌
public class ShieldEffect4 : ShieldEffect1{
	
	public override void init (params object[] ps)
	{
		shieldPrefab="Client/Props/shield4";
		base.init(ps);
	}	
	
	protected override void OnPropEffectAdd (Notification e)
	{
		var data=(EvtPropEffectAddData)e.data;
		Hero hero=(Hero)e.sender;
		
		if(data.addEffect.EffectType==PropEffectType.Debuff && hero==owner){
			AddDurationTimeByBuff();
			SparkNotificationExtension.PostEvent(this,ShieldEffect1.EVENT_SHIELD_PROTECTED,
			                                     ShieldEffect1.EVENT_SHIELD_PROTECTED,this);

			if(isBestUseProp){
				owner.BestUsePropAddEnergy(14);
			}

			PlaySound(GetComponent<Hero>());

			if(!SparkNetwork.isServer){
				StartCoroutine(shieldHitByDebuff());	
			}
			
		}
	}
	
	private IEnumerator shieldHitByDebuff(){
		// Same one-second flash as ShieldEffect3, but on the gold child.
		var hit=shieldLocal.transform.FindChild("gold");
		hit.gameObject.SetActive(true);
		yield return new WaitForSeconds(1f);
		hit.gameObject.SetActive(false);
	}
}

// 不断恢复体力的盾牌
public class ShieldEffect5 : ShieldEffect1{
	/// <summary>
	/// Update adds ADD_STA stamina every PER_TIME seconds, roughly 20 per second.
	/// </summary>
	private const float PER_TIME=0.1f;
	private const float ADD_STA=2f;

	/// <summary>
	/// Set only after base.init, so Update does nothing until owner is assigned.
	/// </summary>
	private bool isInited=false;
	
	public override void init (params object[] ps)
	{
		shieldPrefab="Client/Props/shield5";
		isTweenShield=false;
		base.init (ps);
		isInited=true;
	}

	protected override void OnPropEffectAdd (Notification e)
	{
		var data=(EvtPropEffectAddData)e.data;
		Hero hero=(Hero)e.sender;

		if(data.addEffect.EffectType==PropEffectType.Debuff && hero==owner){
			AddDurationTimeByBuff();
			SparkNotificationExtension.PostEvent(this,ShieldEffect1.EVENT_SHIELD_PROTECTED,
			                                     ShieldEffect1.EVENT_SHIELD_PROTECTED,this);

			if(isBestUseProp){
				owner.BestUsePropAddEnergy(14);
			}

			PlaySound(GetComponent<Hero>());
		}
	}

	private float t=0;
	void Update(){
		if(!isInited){
			return;
		}
		t+=Time.deltaTime;
		// At most one tick per frame. A 0.25 s frame adds 2 and leaves t at 0.15, so the rest is
		// paid on later frames.
		if(t-PER_TIME>0){
			owner.Stamina+=ADD_STA;
			owner.NotifyStaChange(ADD_STA,-1);
			t-=PER_TIME;
		}
	}
	
}

// 切换为黑人
public class ShieldEffectBlackMan:ShieldEffect1{
	
	/// <summary>
	/// Posted with the notification data in place of the shared shield event.
	/// </summary>
	public static string EVENT_BLACK_SHIELD_PROTECTED="onBlackShieldProtected";

	public override void init (params object[] ps)
	{
		shieldPrefab="Client/Props/ShieldBlackMan";
		isTweenShield=false;
		base.init (ps);
	}

	protected override void OnPropEffectAdd (Notification e)
	{
		var data=(EvtPropEffectAddData)e.data;
		Hero hero=(Hero)e.sender;

		// This shield does not extend its time, grant energy or play sound; it only forwards the
		// debuff as EVENT_BLACK_SHIELD_PROTECTED.
		if(data.addEffect.EffectType==PropEffectType.Debuff && hero==owner){
			SparkNotificationExtension.PostEvent(this,EVENT_BLACK_SHIELD_PROTECTED,
			                                     EVENT_BLACK_SHIELD_PROTECTED, data);
		}
	}

}

// 护盾1,抵消一次不良效果后即会破碎
public class ShieldEffectBreak:ShieldEffect1{
	
	public override void init (params object[] ps)
	{
		shieldPrefab="Client/Props/shield1";
		base.init (ps);
	}

	protected override void OnPropEffectAdd (Notification e)
	{
		var data=(EvtPropEffectAddData)e.data;
		var hero=(Hero)e.sender;
		
		if(data.addEffect.EffectType==PropEffectType.Debuff && hero==owner){
			SparkNotificationExtension.PostEvent(this,ShieldEffect1.EVENT_SHIELD_PROTECTED,
			                                     ShieldEffect1.EVENT_SHIELD_PROTECTED,this);
			
			PlaySound(GetComponent<Hero>());
			// The shield ends on the first blocked debuff, with no time extension or energy bonus.
			DestroyMe();
		}
	}
	
}
