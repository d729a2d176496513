/*
 * After trigger start, adds energy every second. The flat amount is turned into a fraction of
 * maxEnergy before being passed to addEnergy.
 */
using UnityEngine;
using System.Collections;

public class Buff39 : BattleBuffBase
{
    private float addValue = 0;

    private Hero owner;

    private float addPer;


    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }


    public void onPlayerTriggerStart()
    {
        // Example: addValue 5 with maxEnergy 100 gives 0.05 per second; this is recomputed on each
        // trigger.
        addPer = addValue / owner.maxEnergy;
        StartCoroutine(AddEnergy());
    }

    public override void initValues(float val)
    {
        addValue += val;
    }

    private IEnumerator AddEnergy()
    {        
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            owner.addEnergy(addPer, 0);
        }

    }
}
