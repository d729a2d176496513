/*
 * A frozen patch that lasts 15 s, shows a visual effect on clients and marks heroes that step into
 * it. Each entering hero is handled on one instance only: the server for AI heroes, the owning
 * client in PVP, or the local client in PVE. A hit adds or reuses a DragonSkillCount on the hero,
 * passes it the owner, then asks for a mini camera on the hero.
 */
using Spark;
using UnityEngine;

public class FrozenGround : SparkBehaviour
{
	public Hero owner;

	public Transform effectHolder;

	private void Start()
	{
		// The 15 s lifetime is set on both server and clients.
		Invoke("DestroyObject", 15f);
		if (!SparkNetwork.isServer)
		{
			PlayEffect();
		}
	}

	private void PlayEffect()
	{
		GameObject gameObject = Resources.Load<GameObject>("Client/Pet/Effect/FrozenGroundEffect").Clone();
		gameObject.setParent(effectHolder);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		Hero component = other.GetComponent<Hero>();
		if (component == null)
		{
			return;
		}
		if (SparkNetwork.isServer)
		{
			if (component is AI)
			{
				HitHero(component);
			}
		}
		else if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
		{
			if (component.networkView.isOwner)
			{
				HitHero(component);
			}
		}
		else
		{
			HitHero(component);
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		Hero component = other.GetComponent<Hero>();
		if (component == null)
		{
			return;
		}
	}

	private void HitHero(Hero hero)
	{
		DragonSkillCount dragonSkillCount = hero.GetComponent<DragonSkillCount>();
		if (dragonSkillCount == null)
		{
			// The counter is created on first contact and then reused, so hits from several
			// patches add up on one component.
			dragonSkillCount = hero.cachedGameObject.AddComponent<DragonSkillCount>();
		}
		dragonSkillCount.HitByFrozenGround(owner);
		SetMiniCam(hero);
	}

	private void SetMiniCam(Hero hero)
	{
		// AI owners never request a mini camera.
		if (owner is AI)
		{
			return;
		}
		if (SparkNetwork.isServer && hero is AI)
		{
			owner.NetWorkSetMiniCam(hero.networkView.viewID);
		}
		else if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
		{
			// In PVE the camera request stays local, and only when a MiniCameraManager exists.
			if (SparkSingleton<MiniCameraManager>.Instance != null)
			{
				SparkSingleton<MiniCameraManager>.Instance.request(hero);
			}
		}
		else
		{
			owner.NetWorkSetMiniCam(hero.networkView.viewID);
		}
	}
}
