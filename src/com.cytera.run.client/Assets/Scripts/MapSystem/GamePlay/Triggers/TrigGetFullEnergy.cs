/*
 * Gives energy through addEnergy(1f, 1), once per hero. A Player qualifies when CanPlayerTrig is
 * on, and an AI when its AITag is in trigAiTag. hitHeros stops the same hero from being served
 * twice.
 */
using Spark;
using UnityEngine;
using System.Collections.Generic;

public class TrigGetFullEnergy : MonoBehaviour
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
            if (hitHeros.Contains(hero) == false)
            {
                hitHeros.Add(hero);

                hero.addEnergy(1f, 1);
            }
        }

    }

    bool canAITrig(AI ai)
    {
        // A null tag list means no AI can set this trigger off.
        if (trigAiTag == null)
        {
            return false;
        }

        return trigAiTag.Contains(ai.AITag);
    }
}
