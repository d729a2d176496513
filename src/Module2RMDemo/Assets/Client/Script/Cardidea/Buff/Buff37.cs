/*
 * From attach time onward, adds addValue stamina every second and reports each gain. It also
 * parents a clone of an effect prefab to the hero's transform.
 */
using UnityEngine;
using System.Collections;

public class Buff37 : BattleBuffBase
{
    private float addValue = 0;

    private Hero owner;   


    public override void addToHero(Hero hero)
    {
        owner = hero;
        StartCoroutine(AddStamina());
        GameObject staUp = Resources.Load<GameObject>("Client/Character/Effect/addStaContiue").Clone();
        staUp.setParent(hero.cachedTransform, 1);
    }

    public override void initValues(float val)
    {
        addValue += val;
    }

    private IEnumerator AddStamina()
    {
        while (true)
        {
            // addValue is read on each tick, so later initValues calls change the rate.
            yield return new WaitForSeconds(1.0f);
            owner.Stamina += addValue;
            owner.NotifyStaChange(addValue);
        }
    }
}
