/*
 * Hooks into the AutoTrackHero on the same object so that a hit applies PumpkinEffect for 5 s,
 * tagged with the projectile's owner, and then destroys the projectile.
 */
using Spark;
using UnityEngine;

public class MagicBroomSkill2 : SparkBehaviour
{
	protected AutoTrackHero track;

	private void Start()
	{
		track = GetComponent<AutoTrackHero>();
		track.missileExplodeEffect = explodeEffect;
	}

	private void explodeEffect(Hero hero)
	{
		// Only the instance that owns the hit hero reports TargetHit; the effect is applied
		// wherever a hero is given.
		if (hero != null && hero.networkView.isOwner)
		{
			track.TargetHit();
		}
		if (hero != null)
		{
			hero.setPropEffect("PumpkinEffect", 5f, track.missileOwner);
		}
		// The projectile is destroyed even when no hero was hit.
		DestroyObject();
	}
}
