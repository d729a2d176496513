/*
 * Chooses a target for a missile prop and launches a tracking missile prefab that carries the
 * attack values. Start fills the candidate list with non-friendly heroes. An AI owner picks one at
 * random, while a client-side player owner either copies the target of another missile prop it
 * holds or runs ChangeMissleTarget, which cycles the highlighted target until the prop is used.
 * useProp needs a target and both prefab paths, computes the attack value once and hands
 * everything to SpawnMissile, which spawns on the server or client side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spark;
using System;
using Spark.Lobby;


public class propMissileBase : PropBase
{
    /// <summary>
    /// 导弹的目标设定后scene才坚挺组件状态，默认是false，实现onStart监听组建
    /// </summary>
    [HideInInspector]
	public bool isTargetSet = false;
	/// <summary>
	/// Slow-down sent with the missile; the base calculation leaves it untouched, and only
	/// overriding subclasses fill it.
	/// </summary>
	public SpeedDownSt SpeedDown;
	
	protected string clientPrefab = null;
	protected string serverPrefab = null;
	/// <summary>
	/// Taken from the Hero on the same object in Start; SpawnMissile fetches it again if it is
	/// still null.
	/// </summary>
	protected Hero missileOwner = null;

	private Hero _target = null;
	/// <summary>
	/// Set by useProp; it ends the ChangeMissleTarget loop.
	/// </summary>
	private bool isUsed = false;
	/// <summary>
	/// True when another missile prop is held; this one then starts cycling only after the player
	/// uses that other prop.
	/// </summary>
	private bool isSecondMissile = false;

	public Hero MissileTarget
	{
		get
		{
			return _target;
		}
		// Any assignment, even null, counts as an explicit choice: Start then skips the AI pick
		// and the player cycling, and a running cycle stops.
		set
		{
			_target = value;
			isTargetSet = true;
		}
	}

	/// <summary>
	/// Cycling candidates; Start replaces it with its own list only when it is null or empty.
	/// </summary>
	public List<Hero> targets{ get; set;}
	
	/// <summary>
	/// -1 means not yet computed: useProp calls CalcAttackValue only then, so a preset value or one
	/// from an earlier use is reused.
	/// </summary>
	public float MissileAttackValue = -1;
	/// <summary>
	/// Written to the spawn stream and the explosion component; subclasses set 1.0 or 0.25 before
	/// launching.
	/// </summary>
	protected float attValueRation = 1.0f;
	
	public virtual float StaAttackValue
	{
		get{
            return missileOwner.heroAttr.MissileAttackValue;
		}
	}
	
	public Hero MissileOwner
	{
		get
		{
			return missileOwner;
		}
		
		set
		{
			missileOwner = value;
		}
	}

    public virtual int propId
    {
        get;
        set;
    }

	void Start()
	{
		clientPrefab = "Client/Props/missile1";
		serverPrefab = "Server/Props/missile1";
		missileOwner = this.GetComponent<Hero>();

        List<Hero> heros;
        if (SparkNetwork.isServer)
        {
            heros = new List<Hero>(missileOwner.battleManager.Heros);
        }
        else
        {
            // Clients draw candidates from GetUnfinishedRankedHeros rather than every hero.
            heros=new List<Hero>(ClientBattleManager.Instance.GetUnfinishedRankedHeros());
        }

        heros = missileOwner.RemoveFriends(heros);
		
		// An AI without a preset target drops itself and, when more than one candidate remains,
		// the local player; e.g. {Player, B} loses Player and targets B, while {Player} alone
		// keeps Player.
		if (missileOwner is AI && !isTargetSet)
		{
			heros.Remove (missileOwner);
			if (heros.Count > 1 && Player.Instance != null)
				heros.Remove(Player.Instance);
			if(heros.Count != 0)
			{
				_target = heros.PickRandom<Hero>();
			}
		}

		// Only a client with a player owner and no preset target goes on to pick interactively.
		if (isTargetSet || SparkNetwork.isServer)
			return;
		if(missileOwner is Player)
		{
			if(targets == null || targets.Count == 0)
			{
				targets = heros;
			}
			// Another missile prop in CurrentProp makes this the second missile: it copies that
			// prop's target and waits for OnPlayerUsePropEvt instead of cycling now; with several,
			// the last one found wins.
			PropBase[] props = missileOwner.CurrentProp;
			for(int i = 0;i<props.Length;i++)
			{
				if(!(props[i] is propMissileBase))continue;

				if(props[i] != this)
				{
					_target = ((propMissileBase)props[i]).MissileTarget;
					isSecondMissile = true;
					NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerUsePropEvt");
				}
		
			}
			if(!isSecondMissile)
			{
				StartCoroutine(ChangeMissleTarget());
			}
		}
	}

	/// <summary>
	/// e.data is an index into the owner's CurrentProp; when the local player uses a different
	/// missile prop, this one starts its own cycling.
	/// </summary>
	void OnPlayerUsePropEvt(Notification e)
	{
		Hero sender =(Hero) e.sender;
		if(sender == Player.Instance)
		{
			int propIndex = (int)e.data;
			PropBase prop = missileOwner.CurrentProp[propIndex];
			if(prop is propMissileBase && isSecondMissile && prop != this)
			{
				StartCoroutine(ChangeMissleTarget());
			}
		}
	}
	
	public override void useProp() {
		
		// Without a target or prefab paths the use ends here, before base.useProp runs.
		if(this._target == null)
		{
			return;
		}

		if (clientPrefab == null || serverPrefab == null)
		{
			return;
		}

		base.useProp();
		
		isUsed = true;
		if(MissileAttackValue == -1)
		{
			CalcAttackValue();
		}
		
		
		SpawnMissile(_target,MissileAttackValue,SpeedDown);

		if (missileOwner.faceManager != null)
			missileOwner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Laugh);

		if(missileOwner is Player)
		{
			// Clears the marker icon that SetMissileIcon put on the target.
			_target.SetMissileHolderImg(null);
		}

		// If the target's sprite is off screen, a client player gets a mini camera on it.
		if(!SparkNetwork.isServer && missileOwner is Player
			&& !this._target.GetComponentInChildren<SpriteRenderer>().isVisible)
		{
			MiniCameraManager.Instance.request(_target,0);
		}
		
		SparkLog.Log("use prop:" + this + ",debuff duration=" + MissileAttackValue + ",StaAttackValue=" + StaAttackValue);
	}
	
	/// <summary>
	/// Base value reads element 0 of the filled array, scaled by GetPropAttackByAddtion; arry1
	/// stays null since it is not read.
	/// </summary>
	protected virtual void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = null;
        missileOwner.heroAttr.GetMissileAttackValue(ref attackArray, ref arry1);
		MissileAttackValue = missileOwner.heroAttr.GetPropAttackByAddtion((float)attackArray[0],propType);
	}

	/// <summary>
	/// The stream is built only on the server or in PvP; readers must take target ID, owner ID,
	/// attack, duration, ration, StaAttackValue, ratio and an empty string in this order. A PvE
	/// client gets a null stream and wires the target itself.
	/// </summary>
	protected void SpawnMissile(Hero target, float attactValue, SpeedDownSt speedDown)
	{
		if (missileOwner == null)
		{
			missileOwner = this.GetComponent<Hero>();
		}

		uLink.BitStream stream = null;
		if (SparkNetwork.isServer || !ClientBattleManager.Instance.IsPVE)
		{
			stream = new uLink.BitStream(true);
			stream.Write<uLink.NetworkViewID>(target.networkView.viewID);
			stream.Write<uLink.NetworkViewID>(missileOwner.networkView.viewID);
			stream.Write<float>(attactValue);
			stream.Write<float>(speedDown.duration);
			stream.Write<float>(speedDown.ration);
			stream.Write<float>(StaAttackValue);
			stream.Write<float>(attValueRation);
            stream.Write<string>(string.Empty);
		}
		
		if (SparkNetwork.isServer)
		{
			// The server instantiates the networked prefab at the owner's position using the
			// written stream.
			target.battleManager.serverBattleManger.ServerInstantiateNetworkPrefab(clientPrefab, clientPrefab, serverPrefab, missileOwner.cachedTransform.position, stream);
		}
		else 
		{
			// Clients clone the client prefab locally and copy the values into its tracking and
			// explosion components.
			GameObject missileObj = Resources.Load<GameObject>(clientPrefab).Clone(missileOwner.cachedTransform.position, Quaternion.identity);
			AutoTrackHero track = missileObj.GetComponent<AutoTrackHero>();
			ExplodeEffect1 explodeEff = missileObj.GetComponent<ExplodeEffect1>();
			track.missileOwner = missileOwner;
			SmallCameraTrig.SetSmallCamera(missileObj, target, missileOwner);
			explodeEff.missileAttackValue = attactValue;
			explodeEff.SpeedDown = speedDown;
			explodeEff.StaAttackValue = StaAttackValue;
			explodeEff.attValueRation = attValueRation;
			
			// In PvE the tracker gets the target directly and starts with argument 1f; in PvP the
			// target travels in the stream to networkPreInstantiate.
			if (ClientBattleManager.Instance.IsPVE)
			{
				track.missileTarget = target;
				track.StartCoroutine(track.startTrack(1f));
			}
			else
			{
				RMDEMO_Client.Instance.networkPreInstantiate(missileObj, clientPrefab, serverPrefab, stream);
			}
		}
	}

	/// <summary>
	/// Reorders in place for BlackManFind: a black-man local player swaps first and last, e.g.
	/// [A,B,C] becomes [C,B,A]; otherwise the first black-man hero swaps into index 0. The caller
	/// has already returned on an empty list.
	/// </summary>
	private void adjustTargets(List<Hero> heros)
	{
		if (Player.Instance.IsBlackMan)
		{
			Hero first = heros[0];
			Hero last = heros[heros.Count-1];
			heros[0] = last;
			heros[heros.Count-1] = first;
		}
		else
		{
			Hero redman = heros.Find(s => s.IsBlackMan);
			if (redman == null)
				return;
			int index = heros.IndexOf(redman);
			if (index == -1)
				return;
			Hero first = heros[0];
			heros[0] = redman;
			heros[index] = first;
		}
	}
	
	/// <summary>
	/// Highlights each candidate in turn from index 0 and wraps around, e.g. with three targets
	/// 0,1,2,0; the first holds 1.5 seconds, later ones 1.0. It stops once the prop is used, a
	/// target is set explicitly, or no candidates remain, in which case _target is null and useProp
	/// does nothing.
	/// </summary>
	IEnumerator ChangeMissleTarget()
	{
		float missileTargetSwitchTime = 1.0f;
		float firstTargetWaitTime = 1.5f; // 导弹进入发射状态到选中目标的时间
		var isFirst = true;
		int i = 0;
		
		// Removes the owner so it cannot be highlighted.
		targets.Remove(missileOwner);
		if(targets == null ||targets.Count == 0)
		{
			yield break;
		}
		
		if(PVPPrepareMenu.selectedPVPType == PVPType.BlackManFind)
		{
			adjustTargets(targets);
		}
		
		Sprite missileIcon = PropConfigData.Instance.GetPropIcon(this.propId);
		
		while(!isUsed)
		{
			if(isTargetSet) yield break;
			
			int heroCount = targets.Count;
			
			if(heroCount == 0)
			{
				_target = null;
				break;
			}
			
			// Wraps again because the list may have shrunk since the last pass.
			i = i >= heroCount ? 0 : i;
			_target = targets[i];
			
			// A hero gone from the battle list is dropped and replaced by a random remaining one;
			// i is not adjusted for the removal.
			if (IsTargetRemoved(_target))
			{
				targets.Remove(_target);
				if(targets.Count == 0){
					_target = null;
					break;
				}
				_target = targets.PickRandom();
			}
			
			if(missileOwner is Player)
			{
				this.postNotification(ClientBattleManager.Evt2String[EvtType.OnMissileTargetSelect],_target);
				SetMissileIcon(targets, _target, missileIcon);
			}
			
			if (isFirst)
			{
				yield return (StartCoroutine(this.WaitForRealSeconds(firstTargetWaitTime)));
				isFirst = false;
			}
			else
			{
				yield return (StartCoroutine(this.WaitForRealSeconds(missileTargetSwitchTime)));
			}
			
			i++;
			
			i = i >= heroCount ? 0 : i;
		}
	}

	/// <summary>
	/// Checks against the same source Start used: the server's Heros or the client's unfinished
	/// ranked heroes.
	/// </summary>
	bool IsTargetRemoved(Hero target)
	{
		List<Hero> heros;
		if (SparkNetwork.isServer)
		{
			heros = this.missileOwner.battleManager.Heros;
		}
		else
		{
			heros = ClientBattleManager.Instance.GetUnfinishedRankedHeros();
		}
		
		if (!heros.Contains(target))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Shows the icon only on the current target and clears it on every other candidate.
	/// </summary>
	void SetMissileIcon(List<Hero> heros, Hero _target, Sprite icon)
	{
		for (int i = 0; i< heros.Count; i++)
		{
			if(heros[i] == _target)
			{
				heros[i].SetMissileHolderImg(icon);
			}
			else
			{
				heros[i].SetMissileHolderImg(null);
			}
		}
	}
	
	public override PropType propType {
		get{
			return PropType.Missile;
		}
	}
}
