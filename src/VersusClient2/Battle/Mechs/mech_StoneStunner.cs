/*
 * Stuns the first hero it touches, then removes only this script, so later touches do nothing.
 */
using UnityEngine;

public class mech_StoneStunner : MonoBehaviour {

    void OnEnable()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero != null)
        {
            hero.cachedGameObject.AddComponent<Stun>();
            Destroy(this);
        }
    }
}
