/*
 * Spawns the Robot1 prefab once per qualifying hero. A Player qualifies through CanPlayerTrig and
 * an AI through trigAiTag, and hitHeros prevents repeats.
 */
using Spark;
using UnityEngine;
using System.Collections.Generic;

public class TrigGetRobotAttack : MonoBehaviour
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

                // Subtracting (10, -2, 0) places the robot 10 units left of the hero and 2 units
                // up. For example, a hero at (50, 0) gives (40, 2).
                var pos = hero.cachedTransform.position - new Vector3(10f, -2f, 0);

                Resources.Load<GameObject>("Client/Props/Robot1").Clone(pos, Quaternion.identity);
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
