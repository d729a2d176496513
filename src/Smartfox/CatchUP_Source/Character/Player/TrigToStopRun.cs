/*
 * On its first trigger, sets CanStand to false and zeroes the velocity of each hero listed in
 * heroAi; an unset array does nothing.
 */
using UnityEngine;

public class TrigToStopRun : TrigFunBase
{
    public Hero[] heroAi;

    public override void DoTrigFun()
    {
        if (isExecuted)
        {
			return;
		}
        base.DoTrigFun();
        if (heroAi != null)
        {
            for (int i = 0; i < heroAi.Length; i++)
            {
                heroAi[i].CanStand = false;
                heroAi[i].cachedRigidBody2D.velocity = Vector3.zero;
            }
        }
    }
}
