/*
 * Fires a homing missile when an effect-add event reports isDie, names this owner as the event
 * owner and has debuff type 2. Only client instances with a Player or AI owner do this. The
 * missile starts at the event target's position and aims at a random hero that is neither the
 * owner, that target, nor a teammate. The owner's battle prop level for 1010 picks the prefab, the
 * hit effect and the damage values. In PVE the missile tracks locally; otherwise its parameters
 * are serialized and handed to the network for instantiation.
 */
using UnityEngine;

public class Buff75 : BattleBuffBase 
{
	private Hero owner;

	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
	}
	
	public override void initValues(float val)
	{
	}
	
	public void onEffectAdd(SparkEvent e)
	{
		DebuffEffectData data = (DebuffEffectData)e.arg;
		
		if(data.isDie && data.owner == owner && data.debuffType == 2)
		{
			//对方杀死我，产生一个导弹
			if(SparkNetwork.isServer)
				return;
			if(owner is Player || owner is AI)
			{
				// The List constructor copies the hero list, so the removals below leave
				// ClientBattleManager's list untouched.
				System.Collections.Generic.List<Hero> temp=new System.Collections.Generic.List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
				temp.Remove(owner);
				temp.Remove(data.target);
				temp=owner.RemoveFriends(temp);//多人模式去掉队友
				// If no candidates remain, no missile is fired.
				if(temp.Count>0){
					Hero enemy=temp.PickRandom<Hero>();
					respawnMissile(data.target.cachedTransform.position, enemy);
				}
			}
		}
	}
	
	public void respawnMissile(Vector3 iniPos, Hero missileTarget)
	{
		// Level 0 loads missile1 and MissileHitEffectSub1; each higher level raises every suffix
		// by one.
		int level = owner.heroAttr.GetBattlePropLevel(1010);
		string prefabName = "Client/Props/missile" + (level + 1).ToString();
		string serverPrefabName = "Server/Props/missile" + (level + 1).ToString();
		string effectname="MissileHitEffectSub" + (level + 1).ToString();
		GameObject missile = Resources.Load<GameObject>(prefabName).Clone(iniPos, Quaternion.identity);
		// The prefab must carry both AutoTrackHero and ExplodeEffect1, since both are used without
		// null checks.
		AutoTrackHero autoTarget = missile.GetComponent<AutoTrackHero>();
		ExplodeEffect1 attackEffect = missile.GetComponent<ExplodeEffect1>();
		
			autoTarget.missileOwner = owner;
			CalcAttack(level,attackEffect);
			//设置消耗蓝量
			attackEffect.StaAttackValue = owner.heroAttr.MissileAttackValue;
			attackEffect.attValueRation = 1.0f;
			attackEffect.HitEffect=effectname;
			// In PVE the target is set directly and tracking starts here. Otherwise the target and
			// the damage travel in the stream instead.
			if(SparkSingleton<ClientBattleManager>.Instance.IsPVE)
			{
				autoTarget.missileTarget = missileTarget;
				autoTarget.StartCoroutine(autoTarget.startTrack(1f));
			}
			else
			{
				SpeedDownSt speedDown = attackEffect.SpeedDown;
				// The stream order must match what the receiver reads: target view ID, owner view
				// ID, damage, slow duration, slow ratio, stamina cost, ratio 1, then the hit
				// effect name.
				uLink.BitStream stream = new uLink.BitStream(true);
				stream.Write(missileTarget.networkView.viewID);
				stream.Write(owner.networkView.viewID);
				stream.Write(attackEffect.missileAttackValue);
				stream.Write(speedDown.duration);
				stream.Write(speedDown.ration);
				stream.Write(attackEffect.StaAttackValue);
				stream.Write(1f);
				stream.Write(effectname);
				RMDEMO_Client.Instance.networkPreInstantiate(missile, prefabName, serverPrefabName, stream);
			}
	}

	private void CalcAttack(int level,ExplodeEffect1 effect)
	{
		// HurtData has seven slots. controlData starts null and is left for GetMissileAttackValue
		// to fill; level 1 reads controlData[0].
		double[] HurtData = new double[7];
		double[] controlData = null;
		owner.heroAttr.GetMissileAttackValue(ref HurtData,ref controlData);
		
		// Levels 0, 3 and 4 use HurtData[0], and levels 1 and 2 use HurtData[4]. Only level 1 sets
		// a slow. Any other level leaves the damage untouched.
		switch(level)
		{
		case 0:
			effect.missileAttackValue = owner.heroAttr.GetPropAttackByAddtion((float)HurtData[0],PropType.Missile);
			break;
		case 1:
			effect.missileAttackValue = owner.heroAttr.GetPropAttackByAddtion((float)HurtData[4],PropType.Missile);
			effect.SpeedDown.duration = owner.heroAttr.GetPropAttackByAddtion((float)HurtData[1],PropType.Missile);
			effect.SpeedDown.ration = (float)controlData[0];
			break;
		case 2:
			effect.missileAttackValue = owner.heroAttr.GetPropAttackByAddtion((float)HurtData[4],PropType.Missile);
			break;
		case 3:
		case 4:
			effect.missileAttackValue = owner.heroAttr.GetPropAttackByAddtion((float)HurtData[0],PropType.Missile);
			break;
		}
	}
}
