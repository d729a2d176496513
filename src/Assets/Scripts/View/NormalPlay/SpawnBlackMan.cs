/*
 * Brings the preset hidden AIs into the race. SpawnsBlackMan activates each one and makes sure it
 * has EscapeBlackMan and the player has EscapeRunner. One second later, DelayRun starts each AI
 * running, registers it with the battle manager and sets its starting attributes.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SpawnBlackMan : SparkBehaviour
{

    public List<AI> hideAIs;

    public void SpawnsBlackMan()
    {
        for (int i = 0; i < hideAIs.Count; i++)
        {
            AI runAi = hideAIs[i];
            runAi.cachedGameObject.SetActive(true);
            if (runAi.GetComponent<EscapeBlackMan>() == null)
            {
                runAi.cachedGameObject.AddComponent<EscapeBlackMan>();
            }
            if (Player.Instance.GetComponent<EscapeRunner>() == null)
            {
                Player.Instance.cachedGameObject.AddComponent<EscapeRunner>();
            }


        }
        
        Invoke("DelayRun", 1);
    }


    void DelayRun()
    {
        for (int i = 0; i < hideAIs.Count; i++)
        {
            AI runAi = hideAIs[i];
            runAi.startRun();
            SparkSingleton<ClientBattleManager>.Instance.addHero(runAi);

            // Each spawned AI gets zero missile and speed with stamina ratio 1, and its run slider
            // event is posted only when ShowOnRunProgBar is set.
            OneBattleRation ba = new OneBattleRation();
            ba.missile = 0;
            ba.speed = 0;
            ba.staminaRatio = 1;
            runAi.InitAIAttr(ba);

            if (runAi.ShowOnRunProgBar)
            {
                this.PostEvent(EvtType.OnShowRunSlider, ClientBattleManager.Evt2String[EvtType.OnShowRunSlider], runAi);
            }
        }
    }

}
