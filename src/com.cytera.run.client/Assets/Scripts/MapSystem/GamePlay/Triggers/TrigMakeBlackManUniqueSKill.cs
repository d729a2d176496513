/*
 * A black-man AI that cannot use a prop gets full energy and a reset unique cooldown. Half a
 * second later it tries its third skill, through a coroutine on this trigger.
 */
using Spark;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Model;

public class TrigMakeBlackManUniqueSKill : SparkBehaviour
{
   
	void OnTriggerEnter2D(Collider2D other)
	{
        var ai = other.GetComponent<AI>();
        if (ai == null)
        {
            return;
        }
        if (ai.IsBlackMan)
        {
            if (!ai.canUseProp)
            {
                ai.Energy = ai.maxEnergy;
                ai.GetComponent<EscapeBlackMan>().ResetColdTimeUnique();

                StartCoroutine(UseSkill(ai));
            }
        }
	}

    IEnumerator UseSkill(AI ai)
    {
        // WaitForSeconds uses scaled time, so a changed Time.timeScale stretches or shrinks this
        // delay.
        yield return new WaitForSeconds(0.5f);
        ai.tryDoBlackManSkill3();
    }

}
