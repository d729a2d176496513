/*
 * At each trigger-start notification, adds a fraction of the owner's MaxStamina to
 * attackValueAdd[1].
 */
using UnityEngine;

public class Buff102 : BattleBuffBase
{
    private Hero owner;

    private float addPer = 0;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    public void onPlayerTriggerStart()
    {
        // addPer 0.1 with MaxStamina 500 adds 50, and this is added again on each notification.
        float addValue = owner.heroAttr.MaxStamina * addPer;
        owner.heroAttr.attackValueAdd[1] += addValue;
    }

    public override void initValues(float val)
    {
        addPer += val * 0.01f;
    }
}
