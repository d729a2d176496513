/*
 * A short timed hit box spawned by Machine2's skill that gives MechaSkillEffect2 to other heroes
 * inside it. Its rotation is reset on start, and the box collider is on from 0.2 s to 1.5 s, after
 * which the object despawns through the network. The owner comes from the view ID in the spawn
 * stream or from Machine2 directly, and ServerGoID from the server spawn. Each entering hero is
 * handled on one instance only: the server for AI heroes, or the PVE client or owning client
 * otherwise.
 */
using System.Collections;
using Spark;
using UnityEngine;

public class MechaSkill2 : SparkBehaviour, INetworkInstantiatedCallback
{
	public int ServerGoID;

	public BoxCollider2D bCollider;

	public Hero skillOwner
	{
		get;
		set;
	}

	private void Start()
	{
		// The object may be parented to SkillHolder, so the rotation is reset to keep the hit box
		// upright.
		cachedTransform.rotation = Quaternion.identity;
		StartCoroutine(setActive());
	}

	private IEnumerator setActive()
	{
		yield return new WaitForSeconds(0.2f);
		bCollider.enabled = true;
		yield return new WaitForSeconds(1.3f);
		bCollider.enabled = false;
		DestroySkill();
	}

	private void DestroySkill()
	{
		if (SparkNetwork.isServer)
		{
			skillOwner.battleManager.serverBattleManger.serverDestroyGO(ServerGoID);
		}
		else
		{
			RMDEMO_Client.Instance.destroyNetworkGO(cachedGameObject);
		}
	}

	private void OnDestroy()
	{
		DestroySkill();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		Hero component = other.GetComponent<Hero>();
		if (component != null && component != skillOwner)
		{
			AttackSt source;
			if (SparkNetwork.isServer)
			{
				if (component is AI)
				{
					// The effect carries the owner with zero attack value and ratio, lasting 1.5
					// s.
					source = default(AttackSt);
					source.owner = skillOwner;
					source.attackValue = 0f;
					source.attackRation = 0f;
					component.setPropEffect("MechaSkillEffect2", source, 1.5f);
				}
			}
			else if (SparkSingleton<ClientBattleManager>.Instance.IsPVE || component.networkView.isOwner)
			{
				source = default(AttackSt);
				source.owner = skillOwner;
				source.attackValue = 0f;
				source.attackRation = 0f;
				component.setPropEffect("MechaSkillEffect2", source, 1.5f);
			}
		}
	}

	public void OnNetworkInst(uLink.BitStream ps)
	{
		uLink.NetworkViewID viewID = ps.Read<uLink.NetworkViewID>();
		skillOwner = this.GetComponentByViewID<Hero>(viewID);
	}
}
