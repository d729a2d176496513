/*
 * Bubble variant of the broom projectile. On timeout or hit it does not vanish at once: it hides
 * the bubble, shows the explosion, doubles its collider and destroys itself 0.3 s later. A hit
 * hero gets a 2-second bubble effect instead of the base morph.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BroomBubbleHit : BroomStarHit
{
	public Transform explode;
	public Transform bubble;
	
	bool isDestroying;
	
	protected override void DestroyGo()
	{
		if (!isDestroying)
			StartCoroutine(BreakBubble());
	}
	
	IEnumerator BreakBubble()
	{
		isDestroying = true;
		
		if (null != bubble)
			bubble.gameObject.SetActive(false);
		if (null != explode)
			explode.gameObject.SetActive(true);
		
		BoxCollider2D collider = GetComponent<BoxCollider2D>();
		// Doubling the box size during the burst widens the trigger, so heroes nearby can also
		// enter it.
		collider.size *= 2;
		// 播放爆炸动画0.3秒
		yield return new WaitForSeconds(0.3f);
		
		Destroy(this.cachedGameObject);
	}
	
	protected override void HitHero(Hero hero)
	{
		if (!isDestroying)
			StartCoroutine(BreakBubble());
		
		hero.setPropEffect( "MagicBubbleEffect", 2.0f, owner);
	}
}
