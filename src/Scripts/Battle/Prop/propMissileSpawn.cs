/*
 * Component added by propMissile5 that fires SpawnNum extra missiles at random opposing heroes,
 * one per second, then destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spark;

public class propMissileSpawn : propMissile1 
{
	public int SpawnNum;

	public string PrefabName;
	public string ServerPrefabName;

	/// <summary>
	/// Fields set right after AddComponent are already in place here, because Start runs later.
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

		clientPrefab = PrefabName;
		serverPrefab = ServerPrefabName;
		attValueRation = 0.25f;

		StartCoroutine(SpawnMissiles());
	}

	/// <summary>
	/// With SpawnNum 3, missiles fly at 1, 2 and 3 seconds and the component is destroyed at 4; the
	/// attack value is computed on the first shot and reused.
	/// </summary>
	IEnumerator SpawnMissiles()
	{
		yield return new WaitForSeconds(1.0f);
		for (int i = 0; i < SpawnNum; i++)
		{
			MissileTarget = targets.PickRandom<Hero>();
			base.useProp();
			yield return new WaitForSeconds(1.0f);
		}

		DestroyMe();
	}
}
