/*
 * Missile that fires one shot at a random opposing hero at 0.25 ratio, then adds a
 * propMissileSpawn that fires three more with the same prefabs.
 */
using UnityEngine;
using System.Collections.Generic;
using Spark;

public class propMissile5 : propMissile1
{
	/// <summary>
	/// Builds its own candidates from all heroes minus friends, without the client's ranked filter
	/// used by the base.
	/// </summary>
	void Start()
	{
		this.missileOwner = this.GetComponent<Hero>();
		if (SparkNetwork.isServer)
		{
			this.targets = new List<Hero>(missileOwner.battleManager.Heros);
		}
		else
		{
			this.targets = new List<Hero>(ClientBattleManager.Instance.Heros);
		}
		this.targets = this.missileOwner.RemoveFriends(this.targets);
	}

	public override void useProp() 
	{ 
		clientPrefab = "Client/Props/missile5";
		serverPrefab = "Server/Props/missile5";

		// Setting MissileTarget marks the target as chosen, which stops the base target cycling.
		MissileTarget = targets.PickRandom<Hero>();
		attValueRation = 0.25f;
		base.useProp();

		propMissileSpawn spawn = this.cachedGameObject.AddComponent<propMissileSpawn>();
		spawn.SpawnNum = 3;
		spawn.PrefabName = this.clientPrefab;
		spawn.ServerPrefabName = this.serverPrefab;
	}
}
