/*
 * Applies a magnet push to the opposing heroes when the prop is used. Subclasses only change its
 * effect names, skipped side and value calculation before calling useProp. useProp computes
 * pushForce through CalcAttackValue, gathers heroes from the server or client battle manager into
 * a new list, drops friends and, subject to the side filter, applies magneted directly or through
 * an RPC. It then spawns a jellyfish breaker prefab matching the filter. When any opposing hero
 * was found, it also triggers camera, sound and the owner's laugh face.
 */
using UnityEngine;
using System.Collections.Generic;
using Spark;
using Spark.Lobby;

public class propMagnet1 : PropBase
{
	public const string EVENT_PLAYER_USE_MAGNET = "onPlayerUseMagnet";
	/// <summary>
	/// Subclasses overwrite these before calling useProp; the effect name goes to each hit hero and
	/// the trigger path is played over the owner's head on clients.
	/// </summary>
	protected string	heroHitEffect	= "MagnetEffect1";
	protected string	trigOverHead	= "Client/Props/magnet1";
	/// <summary>
	/// Side to skip: 1 skips heroes at lower x than the owner, -1 skips heroes at higher or equal
	/// x, and 0, the default, skips none; it also selects the jellyfish breaker prefab.
	/// </summary>
	protected int		filterDirection;
	/// <summary>
	/// Sent with each hit; this class's CalcAttackValue leaves it alone, so it keeps whatever value
	/// it already has.
	/// </summary>
	public SpeedDownSt	speedDown;
	public float		pushForce;

	public float StaAttackValue
	{
		get{
            return owner.heroAttr.MagnetAttackValue;
		}
	}

	public override void useProp ()
	{
		base.useProp ();
		if (owner == Player.Instance)
			this.PostEvent(EVENT_PLAYER_USE_MAGNET, EVENT_PLAYER_USE_MAGNET, null);

		//网络同步炫耀动作
		if (!SparkNetwork.isServer)
		{
			owner.StartCoroutine(owner.TrigOverHead(trigOverHead));
		}

		//攻击值计算，并存储值
		CalcAttackValue();

		List<Hero> heros = new List<Hero>();
		if (SparkNetwork.isServer)
		{
			heros = new List<Hero>(owner.battleManager.Heros);
		}
		else
		{
			heros = new List<Hero>(ClientBattleManager.Instance.Heros);
		}

		heros = owner.RemoveFriends(heros);
		if (SparkNetwork.isServer)
		{
			for (int i = 0; i < heros.Count; i++)
			{
				// 1 when the hero is at lower x than the owner, else -1; e.g. owner x 5 and hero x
				// 2 gives 5-2=3>0, so 1, which filterDirection 1 skips.
				int localDir = owner.cachedTransform.position.x - heros[i].cachedTransform.position.x > 0 ? 1 : -1;
				if (filterDirection == 1 && localDir == 1) continue;
				if (filterDirection == -1 && localDir == -1) continue;
				if (heros[i] is AI)
				{
					heros[i].magneted(localDir, pushForce, heroHitEffect, StaAttackValue, speedDown.duration, speedDown.ration, owner);
				}
				else
				{
					// Non-AI heroes get the effect through an RPC to all peers instead of a direct
					// call.
					SparkNetworkView.serverCallRPC(heros[i].networkView, "castMagneted", uLink.RPCMode.All, localDir, pushForce, heroHitEffect, StaAttackValue, speedDown.duration, speedDown.ration, owner.networkView.viewID);
				}
			}
		}
		else
		{
			foreach (Hero hero in heros)
			{
				// Skips the owner in case it is still in the list.
				if (hero != this.owner)
				{
					int localDir = owner.cachedTransform.position.x - hero.cachedTransform.position.x > 0 ? 1 : -1;
					if (filterDirection == 1 && localDir == 1)
					{
						continue;
					}
					else if (filterDirection == -1 && localDir == -1)
					{
						continue;
					}
					else
					{
						//如果是pve
						if (ClientBattleManager.Instance.IsPVE)
						{
							hero.magneted(localDir, pushForce, heroHitEffect, StaAttackValue, speedDown.duration, speedDown.ration, owner);
						}
						else
						{
                            SparkNetworkView.clientCallRPC(hero.networkView, "castMagnet", localDir, pushForce, heroHitEffect, StaAttackValue, speedDown.duration, speedDown.ration, owner.networkView.viewID);
						}
					}
				}
			}
		}
		
		AddJellyfishTrig();
		
		// The count includes heroes skipped by the side filter, so sound, camera and face change
		// run whenever any non-friendly hero exists.
		if (heros!= null && heros.Count > 0)
		{
			if (owner is Player)
			{
				MiniCameraManager.Instance.requsetExceptEnemys(heros);
				AudioManager.Instance.PlaySound(AudioManager.SoundType.magnet);
			}

			if (owner.faceManager != null)
				owner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Laugh);

		}
		
		SparkLog.Log(owner + " magnet attack force=" + pushForce + ",sta attack value=" + StaAttackValue);
	}

	/// <summary>
	/// Spawns the breaker prefab under the owner's WandHolder, chosen by filterDirection with the
	/// forward path as fallback; the stream carries only the owner's view ID. The server both
	/// clones it locally and broadcasts it, while a client instantiates it and sets its owner.
	/// </summary>
	void AddJellyfishTrig()
	{
		string path = "Client/Mechanism/JellyFinshBreakerFor";
		switch (filterDirection)
		{
			case 1:path = "Client/Mechanism/JellyFinshBreakerFor";break;
			case -1:path = "Client/Mechanism/JellyFinshBreakerBack";break;
			case 0:path = "Client/Mechanism/JellyFinshBreakerAll";break;
		}
		
		uLink.BitStream stream = new uLink.BitStream(true);
		stream.Write<uLink.NetworkViewID>(owner.networkView.viewID);
		if (SparkNetwork.isServer)
		{
			GameObject go = Resources.Load<GameObject>(path).Clone();
			go.setParent(owner.WandHolder,1);
			owner.battleManager.serverBattleManger.ServerInstantiatePrefab(path, Vector3.zero, owner.networkView.viewID, PrefabType.JellyFishBreaker, stream);
		}
		else
		{
			GameObject go = RMDEMO_Client.Instance.prefabInstantiate(path, path, Vector3.zero, owner.networkView.viewID, owner.WandHolder, PrefabType.JellyFishBreaker, stream);
			go.GetComponent<JellyfishBreaker>().owner = this.owner;
		}
	}

	protected virtual void CalcAttackValue()
	{
		double[] array = new double[7];
		double[] arry1 = null;
        owner.heroAttr.GetMagnetAttackValue(ref array, ref arry1);
		// Only element 3 of the filled array is used, scaled by GetPropAttackByAddtion for this
		// prop type; arry1 can stay null because it is not read.
		pushForce = owner.heroAttr.GetPropAttackByAddtion((float)array[3],propType);
	}

	public override PropType propType 
    {
		get
		{
			return PropType.Magnet;
		}
	}
}
