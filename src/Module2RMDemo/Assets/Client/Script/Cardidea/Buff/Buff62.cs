/*
 * On each pick-up notification, adds the summed flat amount to stamina and reports it through
 * NotifyStaChange, without examining the sender.
 */
using UnityEngine;

public class Buff62 : BattleBuffBase
{
    private float addValueAbs = 0;

    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerPickUpPropEvt");
    }

    public override void initValues(float val)
    {
        addValueAbs += val;
    }

    private void OnPlayerPickUpPropEvt(Notification e)
    {
        owner.Stamina += addValueAbs;
        owner.NotifyStaChange(addValueAbs, 0);
    }
}
