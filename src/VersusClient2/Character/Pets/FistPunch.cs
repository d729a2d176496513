/*
 * Knocks each hero back once when the punch collider touches it. The hero's velocity is cleared,
 * then an impulse of 15 is applied opposite this object's right axis. Hit heroes are recorded in
 * hittedHeroes, so repeat contacts are ignored.
 */
using UnityEngine;
using System.Collections.Generic;


public class FistPunch : SparkBehaviour {

    internal List<Hero> hittedHeroes = new List<Hero>();

    void OnTriggerEnter2D(Collider2D other)
    {
        float punchForce = 15;
        Hero hero = other.GetComponent<Hero>();
        if (hero != null && (!hittedHeroes.Contains(hero)))
        {
            hittedHeroes.Add(hero);
            Quaternion rot = cachedTransform.rotation;
            Vector3 vector3Dir = rot * Vector3.right;
            Vector2 vector2Dir = new Vector2(vector3Dir.x, vector3Dir.y) * punchForce;

            hero.cachedRigidBody2D.velocity = Vector2.zero;
            hero.cachedRigidBody2D.ApplyImpulse(-vector2Dir);
        }
    }
}
