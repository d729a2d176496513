/*
 * Fires once per qualifying hero: a Player when CanPlayerTrig is on, an AI whose AITag is in
 * trigAiTag. It spawns the Missile1 prefab, aims the missile's AutoTrackHero at that hero and
 * copies StaAttackValue to the explosion.
 */
using Spark;
using UnityEngine;
using System.Collections.Generic;

public class TrigGetMissileAttack : MonoBehaviour
{
    public List<string> trigAiTag;
    public bool CanPlayerTrig = false;
    public int StaAttackValue;
    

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

                // The missile appears 15 units left of the hero and 5 units above it. For example,
                // a hero at (100, 0) gives a spawn point of (85, 5).
                var pos = hero.cachedTransform.position + new Vector3(-15f, 5f, 0);

                var go = Resources.Load<GameObject>("Client/Props/Missile1").Clone(pos, Quaternion.identity);

                AutoTrackHero trackHero = go.GetComponent<AutoTrackHero>();
                trackHero.missileTarget = hero;
                go.GetComponent<ExplodeEffect1>().StaAttackValue = StaAttackValue;
                // The coroutine is started on the missile's own component, so it belongs to the
                // missile and not to this trigger.
                trackHero.StartCoroutine(trackHero.startTrack(1f));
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
