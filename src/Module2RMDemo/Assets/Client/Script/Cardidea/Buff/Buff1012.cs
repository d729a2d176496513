/*
 * Once a trigger-start notification arrives, restores a tenth of the owner's max stamina every 15
 * seconds while the component runs, reporting each gain through NotifyStaChange.
 */
using UnityEngine;
using System.Collections;

public class Buff1012 : BattleBuffBase
{
    protected Hero owner;
    protected float addValue = 0;

	private float time = 15;

    public override void addToHero(Hero hero)
    {
        owner = hero;     
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    public override void initValues(float val)
    {
        addValue = val;
    }

    public void onPlayerTriggerStart()
    {        
       // Each further trigger-start notification starts another independent loop.
       StartCoroutine(AddStamina());
    }

    private IEnumerator AddStamina()
    {        
		// The amount is fixed when the loop starts: maxStamina 200 gives 20 per tick.
		float AddSta = owner.maxStamina / 10;
        while (true)
        {
            yield return new WaitForSeconds(time);
            owner.Stamina += AddSta;
            owner.NotifyStaChange(AddSta);
        }
    }
}
