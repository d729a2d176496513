/*
 * Sets Energy to 100 for the first Player that enters. colliderHero then stays set, so the trigger
 * never fires again.
 */
using Spark;
using UnityEngine;

public class TrigGetMaxEnergy : MonoBehaviour
{

    private Hero colliderHero;

	void OnTriggerEnter2D(Collider2D other)
	{
        var hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        if ((hero is Player) && colliderHero == null)
        {
            colliderHero = hero;

            hero.Energy = 100f;
        }
	}

}
