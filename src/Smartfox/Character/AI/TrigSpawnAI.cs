/*
 * Holds hidden heroes in the scene and activates them when triggered. Start queues each hidden
 * hero's view resource for preloading. DoTrigFun runs DoSpawnAI once, and it activates each hero
 * and calls OnAISpawns. It also registers the hero with the battle manager, initialises its
 * attributes, shows it on the run slider or black-man info when configured, and starts it running
 * if AIStartRun is set. Subclasses override DoSpawnAI or OnAISpawns to change how heroes appear.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrigSpawnAI : TrigFunBase
{

    public GameObject SpawnEffect;

    public List<Hero> hideAIs;

    protected List<Hero> AIs = new List<Hero>();

    public bool AIStartRun = true;

    void Start()
    {
        for (int i = 0; i < hideAIs.Count; i++)
        {
            // Every entry in hideAIs must be an AI, as the casts here and in DoSpawnAI throw
            // otherwise.
            string memView = "Client/Character/View/" + HeroConfigData.GetHeroView(((AI)hideAIs[i]).AIView);
            SparkSingleton<PreLoadManager>.Instance.AddOneRes(memView);
        }
    }


    /// <summary>
    /// 通用ai生成方法
    /// 如需特定生成ai方式（开始快跑、效果呈现）。请在这个方法里扩展
    /// </summary>
    protected virtual void DoSpawnAI()
    {
        for (int i = 0; i < hideAIs.Count; i++)
        {
            hideAIs[i].cachedGameObject.SetActive(true);
            AIs.Add(hideAIs[i]);
            OnAISpawns(hideAIs[i]);
            SparkSingleton<ClientBattleManager>.Instance.addHero(AIs[i]);

            OneBattleRation battleRation = new OneBattleRation();
            battleRation.missile = 0;
            battleRation.speed = 0;
            battleRation.staminaRatio = 1;
            ((AI)AIs[i]).InitAIAttr(battleRation);
            if (((AI)AIs[i]).ShowOnRunProgBar)
            {
                this.PostEvent(EvtType.OnShowRunSlider, ClientBattleManager.Evt2String[EvtType.OnShowRunSlider], AIs[i]);
            }
            if (PlayerConfig.Instance != null && PlayerConfig.Instance.isBlackManMode)
            {
                SparkSingleton<ClientBattleManager>.Instance.AddHero2UserInfoForBalckMan(AIs[i]);
            }
            if (AIStartRun)
            {
                AIs[i].startRun();
            }
        }
    }
	
    public override void DoTrigFun() 
    {
        if (isExecuted)
        {
            return;
        }
        base.DoTrigFun();
        DoSpawnAI();
    }

    protected virtual void OnAISpawns(Hero ai)
    {
        if (SpawnEffect != null)
        {
            SpawnEffect.Clone().SetPosition(ai.transform.position);
        }
    }
}
