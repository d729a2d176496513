/*
 * Spawns the hidden heroes one after another instead of together. SpawnSequential starts one
 * SpawnOneBlack per hero, AIAppearInterval seconds apart. Each one plays the spawn effect, waits
 * 0.3 seconds, activates the hero and runs OnAISpawns. OnAISpawns requests a mini camera view and
 * adds EscapeBlackMan to the hero and EscapeRunner to the player if they are missing. Battle
 * registration and attribute setup happen only when AIStartRun is set.
 */
using UnityEngine;
using System.Collections;

public class TrigSpawnBlackMan : TrigSpawnAI
{

    public bool NoCatchTrig = false;
    public float AIAppearInterval = 0.2f;
    protected override void OnAISpawns(Hero ai)
    {

        SparkSingleton<MiniCameraManager>.Instance.request(ai, MiniView.BlackPrio);
        
        Hero player = Player.Instance;
        if (ai.GetComponent<EscapeBlackMan>() == null)
        {
            var escape = ai.cachedGameObject.AddComponent<EscapeBlackMan>();
            escape.NoCatchTrig = NoCatchTrig;
        }

        if (player.GetComponent<EscapeRunner>() == null)
        {
            var escape = player.cachedGameObject.AddComponent<EscapeRunner>();
        }
    }

    protected override void DoSpawnAI()
    {
        // Replaces the base spawn loop with a staggered coroutine.
        StartCoroutine(SpawnSequential());
    }


    IEnumerator SpawnSequential()
    {
        for (int i = 0; i < hideAIs.Count; i++)
        {
            StartCoroutine(SpawnOneBlack(hideAIs[i]));
            // Only the interval is awaited, so each hero's spawn runs alongside the next one.
            yield return StartCoroutine(this.WaitForRealSeconds(AIAppearInterval));
        }
    }

    IEnumerator SpawnOneBlack(Hero ai)
    {
        if (SpawnEffect != null)
        {
            GameObject effect = SpawnEffect.Clone();
            effect.SetPosition(ai.transform.position);
            // The effect removes itself after three seconds; the base OnAISpawns is not called, so
            // no second effect is spawned.
            effect.AddComponent<AutoDestroy>().destroyDealyTime = 3f;
        }

        yield return new WaitForSeconds(0.3f);
        ai.cachedGameObject.SetActive(true);
        AIs.Add(ai);
        OnAISpawns(ai);
        // Waits one frame after activation before starting the run and registering the hero.
        yield return null;
        if (AIStartRun)
        {
            ai.startRun();
            SparkSingleton<ClientBattleManager>.Instance.addHero(ai);

            OneBattleRation battleRation = new OneBattleRation();
            battleRation.missile = 0;
            battleRation.speed = 0;
            battleRation.staminaRatio = 1;
            // Unlike the base, a hero that is not an AI is allowed here and just skips attribute
            // setup.
            if (ai is AI)
            {
                ((AI)ai).InitAIAttr(battleRation);
                if (((AI)ai).ShowOnRunProgBar)
                {
                    this.PostEvent(EvtType.OnShowRunSlider, ClientBattleManager.Evt2String[EvtType.OnShowRunSlider], ai);
                }
            }
            if (PlayerConfig.Instance != null && PlayerConfig.Instance.isBlackManMode)
            {
                SparkSingleton<ClientBattleManager>.Instance.AddHero2UserInfoForBalckMan(ai);
            }
        }
    }
 }
