/*
 * Makes an AI hero jump on entering this trigger, but only when it is one of the heroes listed in
 * heroAi.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrigAiToJump : SparkBehaviour {

    public List<Hero> heroAi;

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
            return;
        if (hero is AI)
        {
            if (heroAi.Contains(hero))
            {
                hero.doJump();
            }
        }
    }
}
