/*
 * Carries attached heroes along with this object's sideways motion. A coroutine measures x
 * movement each frame, turns it into a velocity and writes it into each hero's Rigidbody2D x
 * velocity, leaving y untouched. attach starts the coroutine when the list becomes one hero long,
 * and detach stops it when the list empties.
 */
using Spark;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrabGround : SparkBehaviour
{
    List<Hero> attachedHeroes = new List<Hero>();

	public GrabGround()
	{
	}

	public void attach(Hero hero)
	{
        if (!attachedHeroes.Contains(hero))
        {
            attachedHeroes.Add(hero);
        }

        if (attachedHeroes.Count == 1)
        {
            // Started by string name so that StopCoroutine with the same name can stop it.
            StartCoroutine("moveAttachedHeroes");
        }
	}

    public void detach(Hero hero)
    {
        if (attachedHeroes.Contains(hero))
        {
            attachedHeroes.Remove(hero);
        }

        if (attachedHeroes.Count == 0)
        {
            StopCoroutine("moveAttachedHeroes");
        }
    }

    IEnumerator moveAttachedHeroes()
    {
        float currentX;
        float lastX = currentX = cachedTransform.position.x;

        while (true)
        {
            // Yields first, so the first delta spans a whole frame.
            yield return null;
            currentX = cachedTransform.position.x;
            float deltaX = currentX - lastX;
            lastX = currentX;
            // Example: moving 0.1 units in a 0.02 s frame gives 5 units per second.
            float velX = deltaX / Time.deltaTime;

            for (int i = 0; i < attachedHeroes.Count; i++)
            {
                // Destroyed heroes compare equal to null in Unity; they are skipped but stay in
                // the list.
                if (attachedHeroes[i] == null)
                {
                    continue;
                }

                Vector2 heroVel = attachedHeroes[i].cachedRigidBody2D.velocity;
                heroVel.x = velX;
                attachedHeroes[i].cachedRigidBody2D.velocity = heroVel;
            }
        }
    }
}
