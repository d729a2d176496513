/*
 * Gives each AI hero that enters this trigger an AIClimb component only once, since the AIs list
 * records who has already received one and re-entry adds nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class GetClimbAbility : MonoBehaviour {

    List<Hero> AIs = new List<Hero>();

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
            return;

        if (hero is AI)
             {
                 if (!AIs.Contains(hero))
                {
                    hero.cachedGameObject.AddComponent<AIClimb>();
                    AIs.Add(hero);
                }
                
             }

    }
}
