/*
 * Calls sheeped(5f, "MorphEffect1", 0.5f, 20f) on each qualifying hero: a Player when
 * CanPlayerTrig is on, or an AI whose AITag is listed in trigAiTag.
 */
using Spark;
using UnityEngine;
using System.Collections.Generic;

public class TrigGetMorphAttack : MonoBehaviour
{
    public List<string> trigAiTag;
    public bool CanPlayerTrig = false;

    List<Hero> hitHeros = new List<Hero>();

    void OnTriggerEnter2D(Collider2D other)
    {

        var hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        var trigPlayer = (hero as Player) != null && CanPlayerTrig;
        var trigAI = (hero as AI) != null && canAITrig((AI)hero);

        if (trigPlayer || trigAI)
        {
            // hitHeros is never cleared, so a hero that leaves and enters again is not morphed a
            // second time.
            if (hitHeros.Contains(hero) == false)
            {
                hitHeros.Add(hero);

                hero.sheeped(5f, "MorphEffect1", 0.5f, 20f);
            }
        }

    }

    bool canAITrig(AI ai)
    {
        if (trigAiTag == null)
        {
            return false;
        }

        return trigAiTag.Contains(ai.AITag);
    }
}
