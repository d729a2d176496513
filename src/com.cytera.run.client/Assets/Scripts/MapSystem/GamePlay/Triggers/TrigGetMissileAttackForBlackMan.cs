/*
 * Fires a Missile1 at any black-man hero that enters. The missile spawns 15 units left of and 5
 * units above the hero, with a fixed StaAttackValue of 20. Further entries are ignored until
 * Invoke calls EnableAttack one second later.
 */
using UnityEngine;
using Spark;

public class TrigGetMissileAttackForBlackMan : MonoBehaviour
{

    bool enableAttack = true;

    void OnTriggerEnter2D(Collider2D other)
    {

        var hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        if (!hero.IsBlackMan)
        {
            return;
        }

        if (!enableAttack)
        {
            return;
        }
        enableAttack = false;

        var pos = hero.cachedTransform.position + new Vector3(-15f, 5f, 0);

        var go = Resources.Load<GameObject>("Client/Props/Missile1").Clone(pos, Quaternion.identity);

        AutoTrackHero trackHero = go.GetComponent<AutoTrackHero>();
        trackHero.missileTarget = hero;
        go.GetComponent<ExplodeEffect1>().StaAttackValue = 20;
        // The coroutine runs on the missile's component, so tracking is tied to the missile and
        // not to this trigger.
        trackHero.StartCoroutine(trackHero.startTrack(1f));


        Invoke("EnableAttack", 1);
    }

    void EnableAttack()
    {
        enableAttack = true;
    }
}
