/*
 * The first black-man AI to enter is stored in trigBlackMan. It gets a "ChansferMoveEffect" prop
 * effect placed 0.3 units above the hero nearest to it. The field stays set, so later entries are
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrigForSuperTrack : MonoBehaviour
{

    private Hero trigBlackMan;

	void OnTriggerEnter2D(Collider2D other)
	{
        var hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        if ((hero is AI) && hero.IsBlackMan && trigBlackMan == null)
        {
            trigBlackMan = hero;

            var targetHero = GetNearestTrackHero();
            trigBlackMan.setPropEffect("ChansferMoveEffect", (Vector2)targetHero.cachedTransform.position + 0.3f * Vector2.up, 1f);
        }
	}


    Hero GetNearestTrackHero()
    {
        var dist = 10000f;
        Hero targetHero = null;

        // The list is built from a copy, so removing the black man does not change the battle
        // manager's list. Because the search starts at 10000, a hero farther away than that is
        // never picked, and with none closer the method returns null.
        var heros = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
        heros.Remove(trigBlackMan);

        for (int i = 0; i < heros.Count; i++)
        {
            var value = Vector3.Distance(heros[i].cachedTransform.position, trigBlackMan.cachedTransform.position);
            if (value < dist)
            {
                targetHero = heros[i];
                dist = value;
            }
        }

        return targetHero;
    }
}
