/*
 * The first Player to enter this trigger stops the hero flagged IsBlackMan: it can no longer stand
 * and its velocity is zeroed.
 */
using UnityEngine;
using System.Linq;

public class TrigStopBlackMan : MonoBehaviour {

    private Hero trigHero;

    void OnTriggerEnter2D(Collider2D other)
    {
        Player player = other.GetComponent<Player>();
        if (player == null || trigHero != null)
        {
            return;
        }
        trigHero = player;
        // SingleOrDefault expects at most one hero with IsBlackMan set; if there are more, it
        // throws.
        Hero BlackMan = SparkSingleton<ClientBattleManager>.Instance.Heros.SingleOrDefault(s => s.IsBlackMan == true);
        if (BlackMan != null)
        {
            BlackMan.CanStand = false;
            BlackMan.cachedRigidBody2D.velocity = Vector2.zero;
        }
    }
}
