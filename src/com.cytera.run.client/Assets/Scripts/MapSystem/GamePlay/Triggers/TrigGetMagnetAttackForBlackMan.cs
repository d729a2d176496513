/*
 * Magnets any black-man hero that enters in direction -1. The trigger then disables itself until
 * Invoke calls EnableAttack one second later, so contacts during that second are ignored.
 */
using UnityEngine;

public class TrigGetMagnetAttackForBlackMan : MonoBehaviour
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

        hero.magneted(-1, 5f, "MagnetEffect1", 20f, 0, 0);

        Invoke("EnableAttack", 1);
    }

    void EnableAttack()
    {
        enableAttack = true;
    }
}
