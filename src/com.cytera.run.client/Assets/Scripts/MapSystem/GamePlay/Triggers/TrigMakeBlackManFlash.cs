/*
 * When a black-man AI that cannot currently use a prop enters, this fills its energy to maxEnergy,
 * resets its fly cooldown on EscapeBlackMan and tries its second skill.
 */
using Spark;
using UnityEngine;
using RalbeTia.Model;

public class TrigMakeBlackManFlash : SparkBehaviour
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
                ai.GetComponent<EscapeBlackMan>().ResetColdTimeFly();
                ai.tryDoBlackManSkill2();
            }
        }
	}

}
