/*
 * A network-spawned area stun that activates after a delay and then removes itself. It shows the
 * effect at once, enables the circle collider and break box after 0.5 s, and disables the collider
 * and despawns 2 s later. Heroes other than the owner that enter while the collider is on get a
 * 1.5 s stun, applied on one instance per hero. The owner comes from the view ID read in
 * OnNetworkInst.
 */
using System.Collections;
using Spark;
using UnityEngine;

public class LionSkill2 : SparkBehaviour, INetworkInstantiatedCallback
{
	public GameObject SkillEffect;

	public GameObject trigBreakBox;

	/// <summary>
	/// Server-side spawn ID that DestroySkill passes to serverDestroyGO; it must be set on the
	/// server.
	/// </summary>
	public int ServerGoID;

	public Hero skillOwner
	{
		get;
		set;
	}

	private void Start()
	{
		StartCoroutine(setActive());
	}

	private IEnumerator setActive()
	{
		if (SkillEffect != null)
		{
			SkillEffect.SetActive(true);
		}
		yield return new WaitForSeconds(0.5f);
		GetComponent<CircleCollider2D>().enabled = true;
		if (trigBreakBox != null)
		{
			trigBreakBox.SetActive(true);
		}
		yield return new WaitForSeconds(2f);
		GetComponent<CircleCollider2D>().enabled = false;
		DestroySkill();
	}

	private void DestroySkill()
	{
		if (SparkNetwork.isServer)
		{
			// Depends on skillOwner being set, since the server manager is reached through the
			// owner.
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
		if (!(component != null) || !(component != skillOwner))
		{
			return;
		}
		// The stun carries the owner with zero attack value and ratio, so it does no damage.
		AttackSt content = default(AttackSt);
		content.attackRation = 0f;
		content.attackValue = 0f;
		content.owner = skillOwner;
		AttackSt source = content;
		if (SparkNetwork.isServer)
		{
			if (component is AI)
			{
				component.setPropEffect("StunEffect", source, 1.5f);
			}
		}
		else if (SparkSingleton<ClientBattleManager>.Instance.IsPVE || component.networkView.isOwner)
		{
			component.setPropEffect("StunEffect", source, 1.5f);
		}
	}

	public void OnNetworkInst(uLink.BitStream ps)
	{
		uLink.NetworkViewID viewID = ps.Read<uLink.NetworkViewID>();
		this.skillOwner = this.GetComponentByViewID<Hero>(viewID);
	}
}
