/*
 * On each trigger-start notification, calls changeBasePower with 1 plus the configured fraction.
 */
using UnityEngine;

public class Buff106 : BattleBuffBase
{
    private Hero owner;

    private float addPer = 0;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    public override void initValues(float val)
    {
        // This replaces rather than sums: val 20 gives a factor of 1.2.
        addPer = val*0.01f;
    }


    public void onPlayerTriggerStart()
    {
        owner.changeBasePower(1+addPer);
    }
}
