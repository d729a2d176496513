/*
 * On Start, gathers every hero other than the owner within 9 units, waits a second, then fires
 * three missiles at each target in turn, 0.1 seconds apart. After that it plays an end animation
 * and destroys itself. The server reads positions from the battle's hero list and uses
 * ServerSync's current position for non-AI heroes, while clients use the client battle manager's
 * list and transform positions. Only the first missile per target carries the stamina attack
 * value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Npc机械猴
public class UniqueFireNew : SparkBehaviour{
	
	public Animator m_anim;
	public Hero owner;
	public float StaAttackValue;

	private static readonly int RANKGE = 9;
	
	public void Start(){
		if (owner == null)
			return;

		var heros = new List<Hero>();
		var targetHeros = new List<Hero>();

		if(SparkNetwork.isServer)
		{
			heros = owner.battleManager.Heros;

			Vector2 myPos = (owner is AI) ? (Vector2)owner.cachedTransform.position : owner.GetComponent<ServerSync>().CurrentPos;

			for(int i = 0; i < heros.Count; i ++)
			{
				Hero hero = heros[ i ];
				
				if(hero == owner)
					continue;

				bool isInRange = heros[ i ] is AI 
					? (Vector2.Distance( (Vector2)hero.cachedTransform.position, myPos ) <= RANKGE) 
						: (Vector2.Distance( hero.GetComponent<ServerSync>().CurrentPos , myPos) <= RANKGE);
				if (isInRange)
				{
					targetHeros.Add(hero);
				}
			}
		}
		else{
			heros = SparkSingleton<ClientBattleManager>.Instance.Heros;
			for(int i = 0; i < heros.Count; i ++)
			{
				Hero hero = heros[ i ];
				
				if(hero == owner)
					continue;
				if (Vector2.Distance((Vector2)hero.cachedTransform.position, (Vector2)owner.cachedTransform.position) <= RANKGE)
				{
					targetHeros.Add(hero);
				}
			}
		}

		StartCoroutine(StartHit(targetHeros));
	}

	IEnumerator StartHit(List<Hero> targets)
	{
		//在场时间
		yield return new WaitForSeconds(1f);

		for (int i = 0; i < targets.Count; i++)
		{
			// Waiting on each AttackHero coroutine handles targets one after another, so with two
			// targets the volleys take about 0.6 seconds after the first second.
			yield return StartCoroutine(AttackHero(targets[i]));
		}

		StartCoroutine(DestroyUniqueFire());
	}

	IEnumerator AttackHero(Hero hero)
	{
		string serverPrefab = "Server/Props/missileFireUnique";
		string ClientPrefab = "Client/Props/missileFireUnique";

		int count = 3;

		for( int j = 0; j < count; j ++)
		{
			uLink.BitStream stream = null;
			// A PVE client spawns missiles without network data, so the stream stays null there.
			if(SparkNetwork.isServer || !SparkSingleton<ClientBattleManager>.Instance.IsPVE)
			{
				stream = new uLink.BitStream(true);
				// For example, with StaAttackValue 20 the three missiles carry 20, 0 and 0.
				stream.Write<float>(j == 0 ? StaAttackValue : 0f);
				stream.Write<uLink.NetworkViewID>(owner.networkView.viewID);
				stream.Write<uLink.NetworkViewID>(hero.networkView.viewID);
			}
			
			GameObject missileClone = null;
			if(SparkNetwork.isServer)
			{
				// The server keeps a local copy built from the server prefab and separately asks
				// clients to spawn the client prefab with the same stream.
				missileClone = SparkExtensions.Clone(Resources.Load( serverPrefab ) as GameObject , cachedTransform.position, Quaternion.identity);
				owner.battleManager.serverBattleManger.ServerInstantiatePrefab( ClientPrefab, cachedTransform.position, owner.networkView.viewID, 10, stream );
			}
			else
			{
				missileClone = RMDEMO_Client.Instance.prefabInstantiate(ClientPrefab, serverPrefab, cachedTransform.position, owner.networkView.viewID, null, 10, stream);
			}
			
			FireUniqueMissile missileCom = missileClone.GetComponent<FireUniqueMissile>();
			missileCom.owner = owner;
			missileCom.target = hero;
			missileCom.staAttackValue = (j == 0 ? StaAttackValue : 0f);
			missileCom.RandomTrack(hero);
			yield return new WaitForSeconds(0.1f);
		}
	}

	IEnumerator DestroyUniqueFire()
	{
		if(m_anim != null)
			m_anim.Play("end");

		yield return new WaitForSeconds(0.5f);

		DestroyObject();
	}

}
