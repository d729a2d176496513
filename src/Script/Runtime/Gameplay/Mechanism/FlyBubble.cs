/*
 * Floating bubble that a Player or AI hero can claim by touching its trigger, which is switched on
 * half a second after Start. Claiming attaches a FlyBubbleEffect that is given this bubble, strips
 * the bubble's Rigidbody2D and parents it to the hero's ShieldHolder so it rides along. A bubble
 * nobody has claimed destroys itself after five seconds. BubbleBreak plays the break animation
 * before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SparkGen = Spark;

public class FlyBubble : SparkBehaviour {
	Hero owner;

	void Start() {
		Invoke("AutoDestroy", 5.0f);
		Invoke("EnableTrig", 0.5f);
	}

	void AutoDestroy() {
		// The timeout only removes bubbles that no hero owns.
		if (owner == null) {
			DestroyObject();
		}
	}

	void EnableTrig() {
		BoxCollider2D trig = GetComponent<BoxCollider2D>();
		if (trig != null) {
			trig.enabled = true;
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
		Hero hero = other.GetComponent<Hero>();
		// A set owner keeps a second hero from claiming the same bubble.
		if (hero != null && owner == null) {
			if (hero is Player || hero is AI) {

				if (!CanBubbleAdd(hero)) {
					return;
				}

				// The bubble is claimed only if the effect was actually created.
				PropEffect effect = hero.setPropEffect("FlyBubbleEffect", new object[] { this });
				if (effect != null) {
    				owner = hero;
    				// With its body removed, physics no longer moves the bubble, so it stays at
    				// the parent's origin.
    				Destroy(cachedRigidBody2D);
                    cachedTransform.SetParent(hero.currentView.ShieldHolder);
                    cachedTransform.localPosition = Vector3.zero;
                }
			}
		}
	}

	bool CanBubbleAdd(Hero hero) {

		if (hero.GetComponent<FlyBubbleEffect>() != null) {
			return false;
		}
		if (hero.GetComponent<UniqueWaterEffect>() != null) {
			return false;
		}
		if (hero.mounting) {
			return false;
		}
		PropEffect effect = hero.GetComponent<PropEffect>();
		// Only the first PropEffect component found is checked for Debuff.
		if (effect != null && effect.EffectType == PropEffectType.Debuff) {
			return false;
		}
		return true;
	}

	public void BubbleBreak() {
		StartCoroutine(Break());
	}

	IEnumerator Break() {
		Animator ani = GetComponentInChildren<Animator>();
		if (ani != null) {
			ani.Play("break");
			yield return new WaitForSeconds(0.5f);
		} else {
			// With no animator, the bubble is destroyed on the next frame.
			yield return null;
		}

		DestroyObject();
	}
}
