/*
 * On each pick-up notification, adds a fraction of maxStamina to stamina and reports the gain.
 */
using UnityEngine;

public class Buff61 : BattleBuffBase
{
    private float addValuePer = 0;

    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerPickUpPropEvt");
    }

    public override void initValues(float val)
    {
        addValuePer +=val*0.01f;
    }

    private void OnPlayerPickUpPropEvt(Notification e)
    {
        // Example: 0.05 of 200 gives 10; the notification's sender is not examined.
        float addValue = addValuePer * owner.maxStamina;
        owner.Stamina += addValue;
        owner.NotifyStaChange(addValue, 0);
    }
}
