/*
 * Once a Player triggers it, sets the global Time.timeScale to SetTimeScale, which changes all
 * scaled time in the game.
 */
using UnityEngine;

public class TrigSetTimeScale : TrigFunBase
{

    public float SetTimeScale;


    public override void DoTrigFun()
    {
        if (isExecuted)
        {
            return;
        }

        base.DoTrigFun();

        Time.timeScale = SetTimeScale;

    }

}
