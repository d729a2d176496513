/*
 * Adds a charged skill to the broom that launches a homing projectile at one enemy, preferring
 * enemies ahead. PetEnergy starts set and refills every 0.1 s until UseSkill empties it. UseSkill
 * plays the light effect on clients, picks a target and passes it to AttackHero. AttackHero spawns
 * the projectile through the server, locally in PVE, or through a client network spawn in PVP.
 */
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;

public class MagicBroom2 : MagicBroom1
{
	public Transform BroomLight;

	public Transform SkillGo;

	/// <summary>
	/// Refill period: each 0.1 s tick adds MAX_ENERGY * 0.1 / 5, so going from empty to MAX_ENERGY
	/// takes 50 ticks or 5 s.
	/// </summary>
	private float skillCoolDownTime = 5f;

	/// <summary>
	/// Heroes listed here are left out of target selection.
	/// </summary>
	private List<Hero> hitHeros = new List<Hero>();

	public override void init(Hero owner, float speedRatio)
	{
		base.init(owner, speedRatio);
		owner.PetEnergy = 100f;
		InvokeRepeating("AddPetSkillEnergy", 0f, 0.1f);
	}

	private void AddPetSkillEnergy()
	{
		float energyPerTick = Hero.MAX_ENERGY * 0.1f / skillCoolDownTime;
		this.owner.PetEnergy += energyPerTick;
	}

	private IEnumerator UseSkill()
	{
		// Energy is cleared before the 1.2 s light effect, so the skill cannot be triggered twice
		// while the client waits.
		owner.PetEnergy = 0f;
		if (!SparkNetwork.isServer)
		{
			yield return StartCoroutine(BroomLightEffect());
		}
		List<Hero> allenemys;
		if (SparkNetwork.isServer)
		{
			// A copy is taken so the removals below do not change the battle manager's list.
			allenemys = new List<Hero>(owner.battleManager.Heros);
		}
		else
		{
			allenemys = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
		}
		allenemys = owner.RemoveFriends(allenemys);
		for (int i = 0; i < hitHeros.Count; i++)
		{
			allenemys.Remove(hitHeros[i]);
		}
		List<Hero> targets = new List<Hero>();
		for (int i = 0; i < allenemys.Count; i++)
		{
			// Compares against the broom's own position, not the owner's; an enemy with larger x
			// counts as ahead.
			if (allenemys[i].cachedTransform.position.x > base.cachedTransform.position.x)
			{
				targets.Add(allenemys[i]);
			}
		}
		Hero target = null;
		// Ahead enemies come first, then any enemy; with no enemies no projectile is spawned.
		if (targets.Count > 0)
		{
			target = targets.PickRandom();
		}
		else if (allenemys.Count > 0)
		{
			target = allenemys.PickRandom();
		}
		if (target != null)
		{
			AttackHero(target);
		}
	}

	public override void UsePetSkill()
	{
		StartCoroutine(UseSkill());
	}

	private void AttackHero(Hero target)
	{
		string text = "Client/Pet/skill/magicbroomSkill";
		string serverPrefab = "Server/Pet/skill/magicbroomSkill";
		uLink.BitStream bitStream = null;
		if (SparkNetwork.isServer)
		{
			bitStream = new uLink.BitStream(true);
			// The server and the PVP client write the same fields in the same order: target ID,
			// owner ID, five zero floats and an empty string.
			bitStream.Write(target.networkView.viewID);
			bitStream.Write(this.owner.networkView.viewID);
			bitStream.Write(0f);
			bitStream.Write(0f);
			bitStream.Write(0f);
			bitStream.Write(0f);
			bitStream.Write(0f);
			bitStream.Write(string.Empty);
			target.battleManager.serverBattleManger.ServerInstantiateNetworkPrefab(text, text, serverPrefab, SkillGo.position, bitStream);
		}
		else
		{
			// SkillGo serves as the template for the projectile; the clone is activated because
			// the template may be inactive.
			GameObject gameObject = SkillGo.gameObject.Clone(SkillGo.position, Quaternion.identity);
			gameObject.SetActive(true);
			AutoTrackHero component = gameObject.GetComponent<AutoTrackHero>();
			component.missileOwner = this.owner;
			SmallCameraTrig.SetSmallCamera(gameObject, target, this.owner);
			// In PVE the client drives the projectile itself, while in PVP the local clone is
			// handed to networkPreInstantiate along with the stream.
			if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
			{
				component.missileTarget = target;
				component.StartCoroutine(component.startTrack());
			}
			else
			{
				bitStream = new uLink.BitStream(true);
				bitStream.Write(target.networkView.viewID);
				bitStream.Write(this.owner.networkView.viewID);
				bitStream.Write(0f);
				bitStream.Write(0f);
				bitStream.Write(0f);
				bitStream.Write(0f);
				bitStream.Write(0f);
				bitStream.Write(string.Empty);
				RMDEMO_Client.Instance.networkPreInstantiate(gameObject, text, serverPrefab, bitStream);
			}
		}
	}

	private IEnumerator BroomLightEffect()
	{
		BroomLight.gameObject.SetActive(true);
		yield return new WaitForSeconds(1.2f);
		BroomLight.gameObject.SetActive(false);
	}

	protected override void PetDestroy()
	{
		base.PetDestroy();
		this.owner.PetEnergy = 0f;
	}
}
