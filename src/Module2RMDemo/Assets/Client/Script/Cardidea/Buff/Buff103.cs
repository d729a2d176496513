/*
 * Subscribes to changeNormalToUnique on the PickupProp objects found at attach time, giving the
 * owner a random chance to turn a normal pickup unique.
 */
using UnityEngine;

public class Buff103 : BattleBuffBase
{
    private float addValue = 0;

    private Hero owner ;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        // Props created after this call are not subscribed.
        PickupProp[] props = Object.FindObjectsOfType<PickupProp>();
        for (int i = 0; i < props.Length; i++)
        {
            props[i].changeNormalToUnique += changNormalToUnique;
        }
    }

    public override void initValues(float val)
    {
        addValue += val*0.01f;
    }

    bool changNormalToUnique(Hero hero)
    {
        if (hero == owner)
        {
            float ran=Random.Range(0.0f,1.0f);
            // addValue 0.25 returns true for rolls of 0.25 or less, about a quarter of calls;
            // other heroes always get false.
            if (ran <= addValue)
            {
                return true;
            }
            return false;
        }
        return false;
    }
}
