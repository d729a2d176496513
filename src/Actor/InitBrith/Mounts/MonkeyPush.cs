/*
 * Applies a monkey effect to each hero that enters this object's 2D trigger, at most once per
 * hero. Start reads the owner from the Mount on the same GameObject, so Mount.init must already
 * have set it. The trigger filter lets only one instance act for each hero. HitHero plays the
 * attack animation and sound, then calls ChangeSkill, which subclasses override to change the
 * effect.
 */
using System.Collections.Generic;
using Spark;
using UnityEngine;

public class MonkeyPush : SparkBehaviour
{
	protected Hero owner;

	private Animator animator;

	/// <summary>
	/// Heroes already hit; without this a hero leaving and re-entering the trigger would be hit
	/// again.
	/// </summary>
	protected List<Hero> pushedHeros = new List<Hero>();

	private void Start()
	{
		owner = base.GetComponent<Mount>().owner;
		animator = GetComponentInChildren<Animator>();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		Hero component = other.GetComponent<Hero>();
		if (SparkNetwork.isServer)
		{
			// The server acts only on AI heroes, and a PVP client only on the hero it owns, so
			// each hero is hit on exactly one instance.
			if (component != null && component != owner && !pushedHeros.Contains(component) && component is AI)
			{
				HitHero(component);
			}
		}
		else if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
		{
			if (component != null && component != owner && !pushedHeros.Contains(component))
			{
				HitHero(component);
			}
		}
		else if (component != null && component.networkView.isOwner && component != owner && !pushedHeros.Contains(component))
		{
			HitHero(component);
		}
	}

	public virtual void HitHero(Hero hero)
	{
		if (animator != null)
		{
			animator.Play("attack");
		}
		PlaySound(hero);
		ChangeSkill(hero);
	}

	public virtual void ChangeSkill(Hero hero)
	{
		pushedHeros.Add(hero);
		hero.setPropEffect("MonkeyEffect1");
	}

	private void PlaySound(Hero target)
	{
		// The hit sound plays only when a Player is involved, either as target or as owner.
		if (target is Player || owner is Player)
		{
			SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.hit);
		}
	}
}
