/*
 * Adds 100 gold to UserData the first time a Player touches it; later contacts do nothing.
 */
using UnityEngine;
using RalbeTia.Models;

public class PickupGlod : SparkBehaviour
{
    private Hero colliderHero;

    void OnTriggerEnter2D(Collider2D other)
    {
        var hero = other.GetComponent<Player>();
        if (hero == null || colliderHero != null) return;

        colliderHero = hero;

        // add gold number.
        UserData.Instance.gold += 100;
    }
}
