/*
 * On the first trigger, starts every hero in heroAi running; later calls return early once
 * isExecuted is set.
 */
using UnityEngine;

public class TrigAiToRun : TrigFunBase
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
                heroAi[i].startRun();
            }
        }
    }
}
