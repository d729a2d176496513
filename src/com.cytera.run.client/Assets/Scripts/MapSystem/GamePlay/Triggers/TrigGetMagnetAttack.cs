/*
 * Magnets each qualifying hero once, using a strength of 5, MagnetEffect1 and 20. A Player
 * qualifies through CanPlayerTrig, and an AI when its AITag is listed in trigAiTag. hitHeros is
 * never cleared.
 */
using Spark;
using UnityEngine;
using System.Collections.Generic;

public class TrigGetMagnetAttack : MonoBehaviour
{
    public List<string> trigAiTag;
    public bool CanPlayerTrig = false;
    public int direction;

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
            if (hitHeros.Contains(hero) == false)
            {
                hitHeros.Add(hero);

                // Normalises the field itself to -1 or 1: for example, -3 becomes -1, and both 0
                // and 7 become 1.
                direction = direction < 0 ? -1 : 1;
                hero.magneted(direction, 5f, "MagnetEffect1", 20f, 0, 0);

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
