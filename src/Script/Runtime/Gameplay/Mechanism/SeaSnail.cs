/*
 * Snail that blows fly bubbles while any hero is in its trigger. The first hero to enter starts a
 * spawn every two seconds, and the last hero to leave stops it. Each spawn clones the flyBubble
 * template at its position, activates it, sends it up at 3 units per second with a random sideways
 * speed from -2 to 2, and plays its spawn animation.
 */
using System;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;

public class SeaSnail : SparkBehaviour, IResetBreakObj
{
    public Transform flyBubble;
    float spawnTime = 2.0f;

    List<Hero> colliderHero = new List<Hero>();

    public void Reset()
    {
        // Stops spawning and forgets tracked heroes, so the next entry starts spawning again.
        CancelInvoke("SpawnBubble");
        colliderHero.Clear();
    }

	void Start () {

	}


    void OnTriggerEnter2D(Collider2D other) {
        Hero hero = other.GetComponent<Hero>();
        if (hero != null && !colliderHero.Contains(hero)) {
            colliderHero.Add(hero);
            if (colliderHero.Count == 1) {
                // A zero first delay spawns one bubble at once.
                InvokeRepeating("SpawnBubble", 0.0f, spawnTime);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        Hero hero = other.GetComponent<Hero>();
        if (hero != null && colliderHero.Contains(hero)) {
            colliderHero.Remove(hero);
            if (colliderHero.Count == 0) {
                CancelInvoke("SpawnBubble");
            }
        }
    }

    void SpawnBubble() {

        GameObject bubble = flyBubble.gameObject.Clone(flyBubble.position, Quaternion.identity);
        bubble.gameObject.SetActive(true);
        bubble.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-2.0f, 2.0f), 3.0f);

        Animator ani = bubble.GetComponentInChildren<Animator>();
        if (ani != null) {
            ani.Play("spawn");
        }
    }
}
