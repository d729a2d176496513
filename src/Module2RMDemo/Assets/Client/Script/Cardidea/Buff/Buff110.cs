/*
 * Gives bonuses that grow with distance between the owner and a hit hero. Both methods cap the
 * distance at 100, so the attack bonus reaches at most 0.5 and the control bonus at most 1.0.
 */
using UnityEngine;

public class Buff110 : BattleBuffBase {
    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
    }

    public override void initValues(float val)
    {
    }

    public float GetAttactAddRation(Hero hitHero)
    {
        float dist = Vector3.Distance(hitHero.cachedTransform.position, owner.cachedTransform.position);
        if (dist > 100) dist = 100;
        // Example: 40 units gives 0.2.
        return 0.005f * dist;
    }

    public float GetControlAdd(Hero hitHero)
    {
        float dist = Vector3.Distance(hitHero.cachedTransform.position, owner.cachedTransform.position);
        if (dist > 100) dist = 100;
        // Example: 40 units gives 0.4.
        return 0.01f * dist;
    }
}
