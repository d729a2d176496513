/*
 * Sends OnCollideByHero with the Hero up the hierarchy when a Player-tagged collider carrying Hero
 * enters.
 */
using UnityEngine;
using Spark;

public class OtherPhysicalCheck : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag != "Player") return;
        Hero hero = other.GetComponent<Hero>();

        if (hero != null)
        {
            SendMessageUpwards("OnCollideByHero",hero);
        }
    }
}
