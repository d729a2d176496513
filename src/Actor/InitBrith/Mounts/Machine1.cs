/*
 * Gives the owner a mech mount that fires missiles at enemies on a fixed cycle and plays a short
 * effect on air jumps. On init it routes the owner's air-jump callback here and, on clients, hides
 * the owner's character view. It starts the missile loop only on the one instance that decides
 * shots for this owner. PetDestroy undoes each of these changes: it clears the callback, shows the
 * character view again and removes a pending missile component.
 */
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;

public class Machine1 : Mount
{
	/// <summary>
	/// Seconds between adding a missile component to the owner and firing it; WillShot also uses it
	/// as the gap between shots.
	/// </summary>
	public const float USE_MISSILE_TIME = 3.5f;

	public GameObject AirJumpEffect;

	public override void init(Hero owner, float speedRatio)
	{
		base.init(owner, speedRatio);
		owner.AirJumpCallBack = OnAirJump;
		if (!SparkNetwork.isServer)
		{
			// The mech model stands in for the character, so clients hide the rider; PetDestroy
			// shows it again.
			this.owner.CharacterView.transform.HideGameObject();
		}
		if (CanShot())
		{
			StartCoroutine(WillShot());
		}
	}

	private void OnAirJump()
	{
		if (!SparkNetwork.isServer)
		{
			if (anim != null)
			{
				anim.Play("AirJump");
			}
			StartCoroutine(PlayAirJumpEffect());
		}
	}

	private IEnumerator PlayAirJumpEffect()
	{
		// Turning the effect off first restarts it when a jump comes within 0.3 s of the last one.
		AirJumpEffect.SetActive(false);
		AirJumpEffect.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		AirJumpEffect.SetActive(false);
	}

	/// <summary>
	/// Only one instance may fire for an owner: the server for AI owners, a PVP client for the hero
	/// it owns, and in PVE the local client for any owner.
	/// </summary>
	private bool CanShot()
	{
		if (SparkNetwork.isServer)
		{
			if (this.owner is AI)
			{
				return true;
			}
		}
		else
		{
			if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE && this.owner.networkView.isOwner)
			{
				return true;
			}
			if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Prefers heroes ahead of the owner on x, falls back to all heroes when none are ahead, then
	/// drops friends and picks one at random other than the owner; a null result ends the missile
	/// loop.
	/// </summary>
	protected Hero GetMissileTarget()
	{
		List<Hero> list;
		if (SparkNetwork.isServer)
		{
			list = this.owner.battleManager.Heros.FindAll((Hero s) => s.cachedTransform.position.x > this.owner.cachedTransform.position.x);
			if (list == null || list.Count == 0)
			{
				list = this.owner.battleManager.Heros;
			}
		}
		else
		{
			list = SparkSingleton<ClientBattleManager>.Instance.Heros.FindAll((Hero s) => s.cachedTransform.position.x > this.owner.cachedTransform.position.x);
			if (list == null || list.Count == 0)
			{
				list = SparkSingleton<ClientBattleManager>.Instance.Heros;
			}
		}
		list = this.owner.RemoveFriends(list);
		return list.PickRandomExclude(this.owner);
	}

	/// <summary>
	/// Each pass attaches a fresh missile component, waits USE_MISSILE_TIME, fires it and removes
	/// it, so shots come every 3.5 s until no target is found.
	/// </summary>
	protected virtual IEnumerator WillShot()
	{
		while (true)
		{
			Hero target = GetMissileTarget();
			if (target == null)
			{
				break;
			}
			propMissileMecha missileMecha = this.owner.cachedGameObject.AddComponent<propMissileMecha>();
			missileMecha.MissileTarget = target;
			yield return new WaitForSeconds(USE_MISSILE_TIME);
			missileMecha.useProp();
			missileMecha.DestroyMe();
		}
	}

	protected override void PetDestroy()
	{
		base.PetDestroy();
		// Removes a missile component that is still waiting when the mount is destroyed.
		Object.Destroy(this.owner.cachedGameObject.GetComponent<propMissileMecha>());
		this.owner.CharacterView.transform.ShowGameObject("Character");
		this.owner.AirJumpCallBack = null;
	}
}
