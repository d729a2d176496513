/*
 * Gives a hero the chaser role in an escape battle. It raises the hero's base power and adds a
 * control-reducing buff, and for Player or AI chasers it attaches watch, track-in, track-out and
 * catch trigger prefabs whose callbacks drive the chase. Runners inside the track range are kept
 * in trackedHeros, and the nearest one becomes trackHero. A catch awards coins, removes the runner
 * from the battle and hides the chaser for CLEAR_TIME. Regenerating energy pays for the shield,
 * fly/track dash and missile skills, each gated by a cooldown that its own coroutine counts down.
 * Most state changes run locally and are then mirrored over uLink RPCs: the server broadcasts to
 * all, while a client sends only when it owns the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spark;
using RPCMode = uLink.RPCMode;
using NetworkViewID = uLink.NetworkViewID;

public class EscapeBlackMan : SparkBehaviour
{
    /// <summary>
    /// Reward for one catch is CATCH_REWARD plus CATCH_RANK_REWARD indexed by the number of runners
    /// already caught, so the first three catches pay 500, 550 and 600.
    /// </summary>
    private const int CATCH_REWARD = 400;
    public const int KILL_HERO_REWARD = 80;
    private readonly static int[] CATCH_RANK_REWARD = { 100, 150, 200 };

    /// <summary>
    /// Used as the key into PropBase.PropId2Comp when adding the missile component, and sent to the
    /// UI as the prop for slot 1.
    /// </summary>
    private const int PROP_ID = 1010;
    /// <summary>
    /// Seconds the chaser stays hidden after a catch; minus catchTimeReduce, it is also the length
    /// of the catching effect.
    /// </summary>
    private const float CLEAR_TIME = 3f;

    //技能相关
    private const float ADD_SPEED = 1f;
    /// <summary>
    /// Energy costs are fractions of maxEnergy: with maxEnergy 100 the shield costs 25 and each
    /// other skill costs 20.
    /// </summary>
    private const float ADD_SPEED_ON_TRACK = 1.0f;
    private const float CONTROL_REDUCE = 0.3f;
    public const float COST_ENERGY_USE_SHIELD = 0.25f;
    public const float COST_ENERGY_USE_FLY = 0.2f;
    public const float COST_ENERGY_USE_TRACK = 0.2f;
    public const float COST_ENERGY_USE_UNIQUE = 0.2f;


    /// <summary>
    /// Fraction of maxEnergy regained per second; AddEnergy adds 0.003 of it every 0.1 s, so an
    /// empty bar refills in about 33 s.
    /// </summary>
    private const float ADD_ENERGY_PER_SEC = 0.03f;
    /// <summary>
    /// Cooldowns in seconds, counted down by frame time in the ColdDown coroutines; a value of zero
    /// or less means ready.
    /// </summary>
    private const float COLDDOWN_TIME_SHIELD = 3.0f;
    private const float COLDDOWN_TIME_FLY = 6.0f;
    private const float COLDDOWN_TIME_UNIQUE = 6.0f;
    private const float COLDDOWN_TIME_SPEED = 10.0f;
    /// <summary>
    /// Rightward speed set after transformation, and the base speed of the Track dash.
    /// </summary>
    const float TRACK_MOVE_SPEED = 10f;
    const float TRANSFORM_TIME = 1f;

    /// <summary>
    /// Copied into trackAddRation once transformation completes, which doubles the Track dash
    /// speed.
    /// </summary>
    const float TRACK_ADD_RATION = 1f;
    const float CATCH_TIME_REDUCE = 0.5f;           //抓到对象减少眩晕时间;

    /// <summary>
    /// Both stay zero until an active chaser finishes transforming.
    /// </summary>
    private float trackAddRation = 0;
    private float catchTimeReduce = 0;

    /// <summary>
    /// Resource paths of the trigger prefabs cloned under this object in Init; tranformation finds
    /// the two track triggers again by their "(Clone)" names.
    /// </summary>
    const string TriggerWatchIn = "Client/Mechanism/BlackManWatchIn";
    const string TriggerTrackIn = "Client/Mechanism/BlackManTrackIn";
    const string TriggerTrackOut = "Client/Mechanism/BlackManTrackOut";
    const string TriggerCatched = "Client/Mechanism/BlackManCatch";

    //变身
    bool isTransformed = false;
    /// <summary>
    /// isTransformStarted makes the transformation run once per machine, so RPC echoes return
    /// early; isTransformed is set only for active chasers and turns off the speed skill.
    /// </summary>
    bool isTransformStarted = false;

    //外部用到
    public int CoinGot = 0;
    public int KillRunnerCount = 0;

    /// <summary>
    /// dontCatchPlayer skips catching a Player; slowDownForPlayer lowers power by 0.7 while a
    /// Player is in track range and changes missile targeting on clients; NoCatchTrig makes Init
    /// return at once, so no buff, triggers or skills are set up.
    /// </summary>
    public bool dontCatchPlayer;
    public bool slowDownForPlayer;
    public bool NoCatchTrig;

    /// <summary>
    /// catchedHeros holds every runner caught so far, and its count indexes the rank reward;
    /// trackedHeros holds runners currently inside the track-in range.
    /// </summary>
    private List<Hero> catchedHeros = new List<Hero>();
    private List<Hero> trackedHeros = new List<Hero>();

    private Hero attachHero;
    /// <summary>
    /// Filled lazily by Targets, or replaced through SetTargets.
    /// </summary>
    private List<Hero> targetsHeros;
    /// <summary>
    /// debug starts true and nothing in this class changes it, so every catch is logged.
    /// </summary>
    bool debug = true;
    /// <summary>
    /// trackHero is the runner currently marked as target. isCatching blocks new catches until
    /// Catching finishes. isSpeed records whether the speed-skill power bonus is applied.
    /// </summary>
    private Hero trackHero;
    bool isCatching = false;
    bool isSpeed = false;

    private BattleMenuLogic _battleMenu;
    private float coldTimeFly;
    private float coldTimeSpeed;
    private float coldTimeShield;
    private float coldTimeUniquel;
    /// <summary>
    /// Missile component used by UseUniqueSkill; it is null between firing and the next
    /// PickUpMissile.
    /// </summary>
    private propMissile1 propMissile;

    /// <summary>
    /// On first read it collects every hero that is not a chaser from the server battle manager or
    /// the client battle singleton and caches the list, so later reads return that same list.
    /// </summary>
    List<Hero> Targets
    {
        get
        {
            if (targetsHeros == null)
            {
                if (SparkNetwork.isServer)
                {
                    targetsHeros = attachHero.battleManager.Heros.FindAll(s => !s.IsBlackMan);
                }
                else
                {
                    targetsHeros = SparkSingleton<ClientBattleManager>.Instance.Heros.FindAll(s => !s.IsBlackMan);
                }
            }

            return targetsHeros;
        }
    }
    /// <summary>
    /// Only Player or AI chasers get energy regeneration, trigger prefabs, the missile and the
    /// wider triggers after transforming.
    /// </summary>
    bool isActived
    {
        get { return attachHero is Player || attachHero is AI; }
    }

    /// <summary>
    /// Serves as both a local entry point and an RPC. The started flag stops the echoed call, so
    /// the transformation and broadcast happen once per machine. The server broadcasts to all, and
    /// an owning client forwards to the server.
    /// </summary>
    [RPC]
    public void TransToSuperMan()
    {
        if (isTransformStarted)
        {
            return;
        }
        isTransformStarted = true;

        StartCoroutine(tranformation());

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "TransToSuperMan", RPCMode.All);
        }
        else
        {
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "TransToSuperMan");
            }
        }

        // Clients announce message 1004 with the name and colour of the top-ranked hero.
        if (!SparkNetwork.isServer)
        {
            Hero rankInfoHero = SparkSingleton<ClientBattleManager>.Instance.GetRankedHeros().First();
            string heroName = SparkSingleton<ClientBattleManager>.Instance.GetHeroName(rankInfoHero, 10);
            Color heroNameCol = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(rankInfoHero);
            BroadcastManager.Instance.PopMessage("1004", heroName, heroNameCol);
        }
    }

    /// <summary>
    /// Freezes the hero for TRANSFORM_TIME by disabling standing and zeroing velocity. Clients also
    /// play the revive animation and show a hit-less effect and a super effect, and both are
    /// destroyed once the wait ends. The hero is then launched right at TRACK_MOVE_SPEED.
    /// </summary>
    System.Collections.IEnumerator tranformation()
    {
        attachHero.CanStand = false;
	 	attachHero.cachedRigidBody2D.velocity = Vector2.zero;
        if (SparkNetwork.isServer)
        {
            yield return new WaitForSeconds(TRANSFORM_TIME);
        }
        else
        {
            attachHero.playerAnimator.Play("revive");
            PropEffect disArmor = attachHero.setPropEffect("HitLessEffect");
            const string superBlackManEffectPrefabPath = "Client/Props/PropEffect/superBlackManEffect";
            GameObject effectGO = Resources.Load<GameObject>(superBlackManEffectPrefabPath).Clone();
            effectGO.setParent(cachedTransform);

            yield return new WaitForSeconds(TRANSFORM_TIME);

            Destroy(disArmor);
            Destroy(effectGO);
        }

        attachHero.CanStand = true;
        attachHero.cachedRigidBody2D.velocity = TRACK_MOVE_SPEED * Vector2.right;

        // Doubles only the width of both track triggers, so Init must already have attached them
        // under the hero; a width of 4 becomes 8 while the height is unchanged.
        if(isActived)
        {
            float add_Size = 2;
            //trackIn
            Transform trackIn = attachHero.cachedTransform.Find("BlackManTrackIn(Clone)");
            BoxCollider2D trig = trackIn.GetComponent<BoxCollider2D>();
            Vector2 oldSize = trig.size;
            trig.size = new Vector2(oldSize.x * add_Size, oldSize.y);

            //trackOut
            Transform trackOut = attachHero.cachedTransform.Find("BlackManTrackOut(Clone)");
            trig = trackOut.GetComponent<BoxCollider2D>();
            oldSize = trig.size;
            trig.size = new Vector2(oldSize.x * add_Size, oldSize.y);

            // From here a Track dash moves at 10 × (1 + 1) = 20 units/s, and the catching effect
            // lasts 3 − 0.5 = 2.5 s.
            trackAddRation = TRACK_ADD_RATION;
            catchTimeReduce = CATCH_TIME_REDUCE;

            isTransformed = true;
        }

        // Clients announce message 1005 with the first chaser found in the ranking.
        if (!SparkNetwork.isServer)//非服务器
        {
            Hero blackMan = SparkSingleton<ClientBattleManager>.Instance.GetRankedHeros().First(h => h.IsBlackMan);
            string name = SparkSingleton<ClientBattleManager>.Instance.GetHeroName(blackMan, 10);
            Color nameColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(blackMan);
            BroadcastManager.Instance.PopMessage("1005", name, nameColor);
        }
    }

    /// <summary>
    /// Marks the hero as a chaser. Clients subscribe to the start notification and also initialise
    /// at once if the run has already started; the server initialises after a delay.
    /// </summary>
    void Start()
    {
        attachHero = GetComponent<Hero>();
        attachHero.IsBlackMan = true;

        if (!SparkNetwork.isServer)
        {
            SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
            if (SparkSingleton<ClientBattleManager>.Instance.isPlayerStartRun)
            {
                Init(attachHero);
            }                
        }
        else
        {
            StartCoroutine(DelayInvoke());
        }
    }

    /// <summary>
    /// Server-side start: Init runs ten seconds after Start.
    /// </summary>
    IEnumerator DelayInvoke()
    {
        yield return new WaitForSeconds(10);
        Init(attachHero);
    }

    /// <summary>
    /// Handler for the start notification registered in Start.
    /// </summary>
    public void onPlayerTriggerStart()
    {
        Init(attachHero);
    }

    /// <summary>
    /// The parameter has the same name as the field, and every caller passes that field.
    /// </summary>
    private void Init(Hero attachHero)
    {
        if (NoCatchTrig)
        {
            return;
        }
        // Permanent speed bonus; the speed skill adds ADD_SPEED again on top of it.
        attachHero.changeBasePower(ADD_SPEED);

        //Init Buff
        BuffBlackMan buffBlackMan = attachHero.cachedGameObject.AddComponent<BuffBlackMan>();
        buffBlackMan.initValues(CONTROL_REDUCE);
        buffBlackMan.addToHero(attachHero);
    
        // Subscribes to hero effect-add notifications, which are processed in onEffectAdd.
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);

        if (isActived)
        {
            // Energy regeneration runs for the whole life of this component.
            StartCoroutine(AddEnergy());

            //watch in
            GameObject trackIn = Resources.Load<GameObject>(TriggerWatchIn).Clone();
            trackIn.setParent(cachedTransform);
            trackIn.GetComponent<BlackManTrigger>().onHeroWatchIn = onHeroWatchIn;

            //trigger in
            trackIn = Resources.Load<GameObject>(TriggerTrackIn).Clone();
            trackIn.setParent(cachedTransform);
            trackIn.GetComponent<BlackManTrigger>().onHeroTrackIn = onHeroTrackIn;

            //trigger out
            GameObject trackOut = Resources.Load<GameObject>(TriggerTrackOut).Clone();
            trackOut.setParent(cachedTransform);
            trackOut.GetComponent<BlackManTrigger>().onHeroTrackOut = onHeroTrackOut;

            GameObject catchTrig = Resources.Load<GameObject>(TriggerCatched).Clone();
            catchTrig.setParent(cachedTransform);
            catchTrig.GetComponent<BlackManTrigger>().onHeroCatched = onHeroCollider;

            // The first missile is granted 2 s after Init.
            Invoke("PickUpMissile", 2f);
        }
        attachHero.cachedGameObject.AddComponent<BreakCrashBox>().breakHolder = BreakCrashBox.BreakHolder.BlackMan;
        
        if (attachHero is AI)
        {
            // An AI chaser tries a dash and the missile every 2 s.
            InvokeRepeating("AIQuickMove", 2f, 2f);
        }

        // For a Player, prop setup is sent now and again when the battle menu finishes
        // initialising, and the chaser UI is shown only if the menu already exists.
        if (attachHero is Player)
        {
            SparkNotification.Instance.AddListener(this, EvtType.OnBattleMenuInitFinish);
            InitProp();
            BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
            if (battleMenu!=null)
            {
                battleMenu.ShowBlackManUI();
            }
            
        }
    }

    /// <summary>
    /// Re-sends the prop setup once the battle menu is ready.
    /// </summary>
    public void onBattleMnuInitFinish(SparkEvent e)
    {
        InitProp();
    }

    /// <summary>
    /// Posts a pickup of PROP_ID into slot 1 and sets the button icon to "blackskill1", the same
    /// idle icon that deActiveTrackSkill restores.
    /// </summary>
    void InitProp()
    {        
        var item = new SetPropData();
        item.propIndex = 1;
        item.propId = PROP_ID;

        this.postNotification(ClientBattleManager.Evt2String[EvtType.OnPlayerPickUpPropEvt], item);
        this.PostEvent(EvtType.OnChangeBtnItemIcon, ClientBattleManager.Evt2String[EvtType.OnChangeBtnItemIcon], "blackskill1");
    }


    /// <summary>
    /// Any hero entering the watch trigger ends the speed bonus.
    /// </summary>
    void onHeroWatchIn(Hero hero)
    {
        deactiveSpeedSkill();
    }

    /// <summary>
    /// Ignores heroes without EscapeRunner and runners already caught or finished. On a runner's
    /// first entry, it adds the runner to trackedHeros, marks it tracked, tries the speed skill and
    /// replicates the change through onTrack.
    /// </summary>
    void onHeroTrackIn(Hero hero)
    {
        EscapeRunner runner = hero.GetComponent<EscapeRunner>();

		if (runner == null) {
			return;
		}
		
		if (runner.isCatched || runner.isFinishGame) {
			return;
		}

        // A runner already in the list is not added again, but the count checks below still run.
        if (!trackedHeros.Contains(hero))
        {
            trackedHeros.Add(hero);

			if (runner != null) {
				runner.DisTrack(attachHero);
			}

            activeSpeedSkill(hero);

            if (SparkNetwork.isServer)
            {
                SparkNetworkView.serverCallRPC(networkView, "onTrack", RPCMode.All, hero.networkView.viewID);
            }
            else
            {
                if (networkView.isOwner)
                {
                    SparkNetworkView.clientCallRPC(networkView, "onTrack", hero.networkView.viewID);
                }
            }
        }

        // Example: runner A enters, the count is 1, and A becomes the target. Runner B then
        // enters, the count is 2, and the switching loop restarts and picks the nearest runner 0.2
        // s later.
        if (trackedHeros.Count == 1)
        {
            trackHero = trackedHeros[0];
            activeTrackSkill(hero);
            TrackTargetIn(hero);

            if (attachHero is Player)
            {
                SparkSingleton<MiniCameraManager>.Instance.AllwaysRequest(hero);
            }
        }
        else if (trackedHeros.Count > 1)
        {
            // Stopping by name before starting keeps a single switching loop running.
            StopCoroutine("SwitchTrackHero");
            StartCoroutine("SwitchTrackHero");
        }


        // Applied once per Player entry and undone with the same 0.7 in onHeroTrackOut.
        if (hero is Player && slowDownForPlayer)
        {
            attachHero.changeBasePower(0.7f);
        }
    }

    /// <summary>
    /// Removes a tracked runner and tells it tracking ended. If the runner has already been caught,
    /// it returns before any RPC or target update. Otherwise, when the list empties it clears the
    /// target and ends both skills, and when one runner remains that runner becomes the target.
    /// </summary>
    void onHeroTrackOut(Hero hero)
    {
        if (trackedHeros.Contains(hero))
        {
            trackedHeros.Remove(hero);

            EscapeRunner runner = hero.GetComponent<EscapeRunner>();
            if (runner != null)
            {
                runner.CancleTrak(attachHero);
                if (runner.isCatched)
                {
                    return;
                }
            }

            // Replicated through onCancelTrack, which calls CancleTrak on every receiving side.
            if (SparkNetwork.isServer)
            {
                SparkNetworkView.serverCallRPC(networkView, "onCancelTrack", RPCMode.All, hero.networkView.viewID);
            }
            else
            {
                if (networkView.isOwner)
                {
                    SparkNetworkView.clientCallRPC(networkView, "onCancelTrack", hero.networkView.viewID);
                }
            }


            if (trackedHeros.Count == 0)
            {
                trackHero = null;
                deActiveTrackSkill();
                deactiveSpeedSkill();
                TrackTargetOut(hero);

                if (attachHero is Player)
                {
                    SparkSingleton<MiniCameraManager>.Instance.CancelRequest();
                }
            }

            // With one runner left, the nearest-runner switching loop is no longer needed.
            if (trackedHeros.Count == 1)
            {
                trackHero = trackedHeros[0];
                StopCoroutine("SwitchTrackHero");
            }
        }

        if (hero is Player && slowDownForPlayer)
        {
            attachHero.restoreBasePower(0.7f);
        }
    }

    /// <summary>
    /// Catches only after every guard passes. The guards reject a Player when dontCatchPlayer is
    /// set, a catch already in progress, a hero without EscapeRunner, a runner already caught or
    /// finished, a chaser carrying a die, morph, finish or missile-hit effect, and a runner
    /// carrying a finish effect.
    /// </summary>
    void onHeroCollider(Hero hero)
    {
        if (hero is Player && dontCatchPlayer)
        {
            return;
        }

        if (isCatching)
        {
            return;
        }

        EscapeRunner runner = hero.GetComponent<EscapeRunner>();

        if (runner == null)
        {
            return;
        }

        if (runner.isCatched || runner.isFinishGame)
        {
            return;
        }

        if (attachHero.GetComponent<DieEffect>() != null)
        {
            return;
        }

        if (attachHero.GetComponent<MorphEffect1>() != null)
        {
            return;
        }

        if (attachHero.GetComponent<FinishEffect>() != null)
        {
            return;
        }

        if (attachHero.GetComponent<MissileHitEffect5>() != null)
        {
            return;
        }

        if (runner.GetComponent<FinishEffect>() != null)
        {
            return;
        }

        if (!catchedHeros.Contains(hero))
        {
            if (debug)
            {
                Spark.SparkLog.LogWarning("onHeroCollider:" + hero.name);
            }

            HeroCatched(hero);
        }
    }

    /// <summary>
    /// Books rewards for at most the first three list positions and skips runners already caught.
    /// Example: for [A, B, C, D] with A already caught, B gets 400 + 150 = 550, C gets 600, and D
    /// at position 3 stops the loop. It changes only catchedHeros and coins, not the runners
    /// themselves.
    /// </summary>
    public void CatchAllNotCatchedHero(List<Hero> unfinishHeros)
    {
        for (int i = 0; i < unfinishHeros.Count; i++)
        {
            if (i >= CATCH_RANK_REWARD.Length)
            {
                break;
            }

            if (catchedHeros.Contains(unfinishHeros[i]))
            {
                continue;
            }

            int reward = CATCH_REWARD + CATCH_RANK_REWARD[catchedHeros.Count];
            catchedHeros.Add(unfinishHeros[i]);
            AddCoin(reward);
        }
    }

    /// <summary>
    /// Handles a die effect in two cases. If this chaser is killed, the killer's runner
    /// KillBlackCount goes up and clients record the killer. If the chaser killed someone,
    /// KillRunnerCount goes up and clients record the chaser.
    /// </summary>
    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;

        if (data.target == attachHero && data.isDie)
        {
            if (!SparkNetwork.isServer)
            {
                SparkSingleton<ClientBattleManager>.Instance.AddBattleResultHeroDie(data.owner);
            }
            // A null owner means there is no killer to credit.
            if (data.owner != null)
            {
                data.owner.GetComponent<EscapeRunner>().KillBlackCount++;
            }
        }
        else if (data.isDie && data.owner == attachHero)
        {
            KillRunnerCount++;
            if (!SparkNetwork.isServer)
            {
                SparkSingleton<ClientBattleManager>.Instance.AddBattleResultHeroDie(attachHero);
            }
        }
    }

    /// <summary>
    /// Replaces the cached list that Targets returns.
    /// </summary>
    public void SetTargets(List<Hero> heros)
    {
        targetsHeros = heros;
    }

    /// <summary>
    /// Performs a catch. It sets isCatching, plays the catching effect for CLEAR_TIME −
    /// catchTimeReduce seconds (3 s, or 2.5 s once transformed), removes the runner through the
    /// server or client battle manager, pays the rank reward and replicates the catch. It then ends
    /// the track UI and speed bonus, hides the chaser and checks whether any runner remains.
    /// </summary>
    void HeroCatched(Hero hero)
    {
        EscapeRunner runner = hero.GetComponent<EscapeRunner>();
        if (runner.isCatched)
        {
            return;
        }



        isCatching = true;

        float time = CLEAR_TIME - catchTimeReduce;
        attachHero.setPropEffect("BlackManCatchingEffect", time, hero);

        // Computed before the runner is added to catchedHeros, so the first catch uses index 0 and
        // pays 500.
        int reward = CATCH_REWARD + CATCH_RANK_REWARD[catchedHeros.Count];

        if (SparkNetwork.isServer)
        {
            runner.ServerCatched(reward);
            hero.battleManager.removeHero(hero);
        }
        else
        {
            runner.Catched(attachHero);
            SparkSingleton<ClientBattleManager>.Instance.removeHero(hero);
            SparkSingleton<ClientBattleManager>.Instance.AddBattleResultOnBlackManCatch(attachHero, hero);
            this.PostEvent(EvtType.OnHeroCatched, ClientBattleManager.Evt2String[EvtType.OnHeroCatched], hero);
        }

        AddCoin(reward);

        // Only Player or AI runners get the tracking cancelled and the caught effect.
        if (hero is Player || hero is AI)
        {
            runner.CancleTrak(attachHero);
            hero.setPropEffect("CatchedByBlackManEffect");
        }

        // A client that receives this RPC ignores it if it already holds the hero in catchedHeros;
        // the server applies it and rebroadcasts.
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onHeroCatched", RPCMode.All, hero.networkView.viewID, reward);
        }
        else
        {
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "onHeroCatched", hero.networkView.viewID, reward);
            }
        }

        // The runner is taken out of trackedHeros directly, so a later track-out for it finds
        // nothing to remove.
        catchedHeros.Add(hero);
        trackedHeros.Remove(hero);

        // Ends the track UI and the speed bonus even if other runners are still tracked.
        deActiveTrackSkill();
        deactiveSpeedSkill();

        StartCoroutine(Catching());

        if (attachHero is Player)
        {
            SparkSingleton<MiniCameraManager>.Instance.CancelRequest();
        }

        StartCoroutine(CheckContinueGame());
    }

    /// <summary>
    /// Hides the chaser for the full CLEAR_TIME, which transformation does not shorten, then
    /// accepts catches again.
    /// </summary>
    IEnumerator Catching()
    {
        attachHero.HideView();
        yield return new WaitForSeconds(CLEAR_TIME);
        isCatching = false;
        attachHero.ShowView();
    }

    /// <summary>
    /// Exits at once while any hero in the battle list still has EscapeRunner. Otherwise the server
    /// waits 5 s, marks the race finished and finishes the chaser with 0, while a PVE client waits
    /// 4 s and finishes the local player with 1. Other clients do nothing.
    /// </summary>
    IEnumerator CheckContinueGame()
    {
        if (SparkNetwork.isServer)
        {
            List<Hero> remainHeros = attachHero.battleManager.Heros;
            for (int i = 0; i < remainHeros.Count; i++)
            {
                if (remainHeros[i].GetComponent<EscapeRunner>() != null)
                {
                    yield break;
                }
            }

            yield return new WaitForSeconds(5);
            attachHero.battleManager.serverBattleManger.raceFinished = true;
            attachHero.battleManager.serverBattleManger.HeroFinishGame(attachHero,0);
        }
        else if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            List<Hero> remainHeros = SparkSingleton<ClientBattleManager>.Instance.Heros;
            for (int i = 0; i < remainHeros.Count; i++)
            {
                if (remainHeros[i].GetComponent<EscapeRunner>() != null)
                {
                    yield break;
                }
            }

            yield return new WaitForSeconds(4);
            SparkSingleton<ClientBattleManager>.Instance.PlayerFinishGame(Player.Instance,1);
        }
    }
    #region 技能相关
    /// <summary>
    /// Requires item use to be allowed, 25% of maxEnergy and a ready cooldown. It then spends the
    /// energy, applies a 1.5 s shield effect and starts the 3 s cooldown.
    /// </summary>
    public void UseEnergyShiled()
    {
        if (!attachHero.CanUseItem)
        {
            return;
        }
        if (attachHero.Energy < attachHero.maxEnergy * COST_ENERGY_USE_SHIELD)
        {
            return;
        }
        if (coldTimeShield > 0)
        {
            return;
        }
        attachHero.Energy -= attachHero.maxEnergy * COST_ENERGY_USE_SHIELD;
        attachHero.setPropEffect("ShieldEffectBlackMan", 1.5f);
        coldTimeShield = COLDDOWN_TIME_SHIELD;
        StartCoroutine(ColdDownShield());
        if (attachHero is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.shield1);
        }       
    }

    /// <summary>
    /// Checks the clock every frame instead of waiting, and adds 0.3% of maxEnergy each time at
    /// least 0.1 s has passed while energy is below max.
    /// </summary>
    IEnumerator AddEnergy()
    {
        float tweenTime = 0.1f;
        float addEnergy = ADD_ENERGY_PER_SEC * tweenTime;
        float startTime = Time.time;
        while (true)
        {             
            if (Time.time - startTime >= tweenTime)
            {
                if (attachHero.Energy < attachHero.maxEnergy)
                {
                    attachHero.Energy += attachHero.maxEnergy * addEnergy;
                }
                startTime = Time.time;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Players always see the target-found text. The bonus itself applies only if the chaser is
    /// untransformed, the speed cooldown is ready, the target is further right and no bonus is
    /// active. It lasts until deactiveSpeedSkill, and its 10 s cooldown starts at activation.
    /// </summary>
    void activeSpeedSkill(Hero target)
    {
		if (attachHero is Player) {
			this.PostEvent (EvtType.OnBuffEffectAddText, ClientBattleManager.Evt2String [EvtType.OnBuffEffectAddText], "发现目标");
		}

        if (isTransformed)
        {
            return;
        }
        if (coldTimeSpeed <= 0)
        {
            if (target.cachedTransform.position.x > attachHero.cachedTransform.position.x && !isSpeed)
            {
                attachHero.setPropEffect("NewRankRecordEffect", ADD_SPEED);
                attachHero.changeBasePower(ADD_SPEED);
                coldTimeSpeed = COLDDOWN_TIME_SPEED;
                isSpeed = true;
                StartCoroutine(ColdDownSpeed());
            }
        }
    }

    /// <summary>
    /// Restores power only while the bonus is active, so extra calls change nothing.
    /// </summary>
    void deactiveSpeedSkill()
    {
        if (isSpeed)
        {
            attachHero.restoreBasePower(ADD_SPEED);
            isSpeed = false;
        }
    }

    /// <summary>
    /// Only UI is affected, and only for a Player: a watch-in event and the "blackskill0" button
    /// icon.
    /// </summary>
    void activeTrackSkill(Hero target)
    {
        if (attachHero is Player)
        {
            this.PostEvent(EvtType.OnBlackManWatchIn, ClientBattleManager.Evt2String[EvtType.OnBlackManWatchIn], true);
            this.PostEvent(EvtType.OnChangeBtnItemIcon, ClientBattleManager.Evt2String[EvtType.OnChangeBtnItemIcon], "blackskill0");
        }
    }

    void deActiveTrackSkill()
    {
        if (attachHero is Player)
        {
            this.PostEvent(EvtType.OnBlackManWatchOut, ClientBattleManager.Evt2String[EvtType.OnBlackManWatchOut], true);
            this.PostEvent(EvtType.OnChangeBtnItemIcon, ClientBattleManager.Evt2String[EvtType.OnChangeBtnItemIcon], "blackskill1");
        }
    }

    /// <summary>
    /// Scheduled only for AI chasers, so the cast matches the hero type.
    /// </summary>
    void AIQuickMove()
    {
        if (((AI)attachHero).canUseProp)
        {
            QuickMove();
            UseUniqueSkill();
        }
    }

    /// <summary>
    /// Flies when no runner is tracked; otherwise it dashes to a tracked runner.
    /// </summary>
    public void QuickMove()
    {
        if (!attachHero.CanUseItem)
        {
            return;
        }
        if (trackedHeros.Count == 0)
        {
            Fly();
        }
        else
        {
            Track();
        }
    }

    /// <summary>
    /// Requires a ready cooldown, 20% of maxEnergy and a held missile. The target is read before
    /// firing, and the missile component is destroyed after use; ColdDownUnique adds a new one when
    /// its 6 s cooldown ends. A Player also gets the aim indicator on that target.
    /// </summary>
    public void UseUniqueSkill()
    {
        if (!attachHero.CanUseItem)
        {
            return;
        }
        if (coldTimeUniquel <= 0 && attachHero.Energy >= attachHero.maxEnergy * COST_ENERGY_USE_UNIQUE && propMissile != null)
        {
            Hero target = propMissile.MissileTarget;
            propMissile.useProp();
            coldTimeUniquel = COLDDOWN_TIME_UNIQUE;
            attachHero.Energy -= attachHero.maxEnergy * COST_ENERGY_USE_UNIQUE;
            StartCoroutine(ColdDownUnique());
            Destroy(propMissile);
            if (attachHero is Player)
            {
                if (_battleMenu == null)
                    _battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
                _battleMenu.DisablePropProg();
                _battleMenu.ShowMissileAim2(target);
            }
        }
    }

    /// <summary>
    /// The running ColdDownFly loop ends on its next check.
    /// </summary>
    public void ResetColdTimeFly()
    {
        coldTimeFly = 0;
    }

    /// <summary>
    /// Makes the missile usable at once; PickUpMissile adds nothing if a missile is already held.
    /// </summary>
    public void ResetColdTimeUnique()
    {
        coldTimeUniquel = 0;
        PickUpMissile();
    }

    /// <summary>
    /// Shares coldTimeFly with Track, so either skill puts both on the 6 s cooldown.
    /// </summary>
    public void Fly()
    {
        if (coldTimeFly <= 0 && attachHero.Energy >= attachHero.maxEnergy * COST_ENERGY_USE_FLY)
        {
            attachHero.setPropEffect("BlackManFlyEffect");
			coldTimeFly = COLDDOWN_TIME_FLY;
			attachHero.Energy -= attachHero.maxEnergy * COST_ENERGY_USE_FLY;
			StartCoroutine(ColdDownFly());
            if (attachHero is Player)
            {
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.flash);
            }
        }
    }

    /// <summary>
    /// QuickMove calls this only when at least one runner is tracked. A caught or finished target
    /// is dropped without any cost. Otherwise the dash lasts distance ÷ speed: a runner 15 units
    /// away takes 1.5 s at 10 units/s, or 0.75 s once transformed.
    /// </summary>
    public void Track()
    {
        if (coldTimeFly <= 0 && attachHero.Energy >= attachHero.maxEnergy * COST_ENERGY_USE_TRACK)
        {
            Hero target;

            if (trackedHeros.Count == 1)
            {
                target = trackedHeros[0];
            }
            else
            {
                target = GetNearestTrackHero();
            }

            EscapeRunner runner = target.GetComponent<EscapeRunner>();
            if (runner.isCatched || runner.isFinishGame)
            {
                trackedHeros.Remove(target);
                return;
            }

            float dis = Vector2.Distance(target.cachedTransform.position, attachHero.cachedTransform.position);
            float moveSpeed = TRACK_MOVE_SPEED * (1 + trackAddRation);
            // The destination is CONTROL_REDUCE units above the target's position.
            attachHero.setPropEffect("ChansferMoveEffect", (Vector2)target.cachedTransform.position + CONTROL_REDUCE * Vector2.up, dis / moveSpeed);

            coldTimeFly = COLDDOWN_TIME_FLY;
            attachHero.Energy -= attachHero.maxEnergy * COST_ENERGY_USE_TRACK;
            StartCoroutine(ColdDownFly());
            if (attachHero is Player)
            {
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.flash);
            }
        }
    }

    /// <summary>
    /// Every 0.2 s it re-picks the nearest tracked runner. On a change it cancels the old target,
    /// marks the new one and switches the mini camera for a Player. The loop ends when the list is
    /// empty or when it is stopped by name.
    /// </summary>
    IEnumerator SwitchTrackHero()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);

            Hero now = GetNearestTrackHero();
            if (now == null)
            {
                break;
            }

            if (now != trackHero)
            {
                TrackTargetOut(trackHero);

                TrackTargetIn(now);
                trackHero = now;

                if (attachHero is Player)
                {
                    SparkSingleton<MiniCameraManager>.Instance.SwitchRequestHero(now);
                }
            }
        }
    }

    /// <summary>
    /// Scans linearly using 3D distance. Starting from 10000 means a runner at that distance or
    /// more is never picked, and an empty list returns null.
    /// </summary>
    Hero GetNearestTrackHero()
    {
        float dis = 10000;
        Hero nearestHero = null;
        for (int i = 0; i < trackedHeros.Count; i++)
        {
            float temp = Vector3.Distance(trackedHeros[i].cachedTransform.position, attachHero.cachedTransform.position);
            if ( temp < dis)
            {
                nearestHero = trackedHeros[i];
                dis = temp;
            }
        }
        return nearestHero;
    }

    /// <summary>
    /// Marks the runner as the target locally, then replicates through onTrackTarget.
    /// </summary>
    void TrackTargetIn(Hero hero)
    {
        EscapeRunner runner = hero.GetComponent<EscapeRunner>();
        runner.OnTrackTarget(attachHero);

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onTrackTarget", RPCMode.All, hero.networkView.viewID);
        }
        else
        {
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "onTrackTarget", hero.networkView.viewID);
            }
        }
    }

    /// <summary>
    /// Undoes TrackTargetIn locally, then replicates through onCancelTrackTarget.
    /// </summary>
    void TrackTargetOut(Hero hero)
    {
        EscapeRunner runner = hero.GetComponent<EscapeRunner>();
        runner.CancelTrackTarget(attachHero);

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onCancelTrackTarget", RPCMode.All, hero.networkView.viewID);
        }
        else
        {
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "onCancelTrackTarget", hero.networkView.viewID);
            }
        }
    }

    /// <summary>
    /// Subtracts frame time until the value reaches zero or below. A Player gets the remaining
    /// fraction for the button mask, for example 3 s left of 6 gives 0.5.
    /// </summary>
    IEnumerator ColdDownFly()
    {
        while (coldTimeFly > 0)
        {
            coldTimeFly -= Time.deltaTime;
            if (attachHero is Player)
            {
                this.postNotification(ClientBattleManager.Evt2String[EvtType.OnBtnItemMaskChange], coldTimeFly / COLDDOWN_TIME_FLY);
            }
            yield return null;
        }
    }
    /// <summary>
    /// When the cooldown ends, a new missile is added.
    /// </summary>
    IEnumerator ColdDownUnique()
    {
        while (coldTimeUniquel > 0)
        {
            coldTimeUniquel -= Time.deltaTime;
            if (attachHero is Player)
            {
                this.postNotification(ClientBattleManager.Evt2String[EvtType.OnBtnItemMaskChange1], coldTimeUniquel / COLDDOWN_TIME_UNIQUE);
            }
            yield return null;
        }
        PickUpMissile();
    }
    /// <summary>
    /// Has no UI; it only gates activeSpeedSkill.
    /// </summary>
    IEnumerator ColdDownSpeed()
    {
        while (coldTimeSpeed > 0)
        {
            coldTimeSpeed -= Time.deltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// Divides by 3, the shield cooldown length, so the posted fraction runs from 1 to 0.
    /// </summary>
    IEnumerator ColdDownShield()
    {
        while (coldTimeShield > 0)
        {
            coldTimeShield -= Time.deltaTime;
            if (attachHero is Player)
            {
                this.postNotification(ClientBattleManager.Evt2String[EvtType.OnBlackManSkillValueChange], coldTimeShield / 3);
            }
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// The total changes at once. A Player also sees the coin effect and a counter that animates
    /// from the old total to the new one.
    /// </summary>
    void AddCoin(int num)
    {
        CoinGot += num;
        if (attachHero is Player)
        {
            this.PostEvent(EvtType.OnVictroyCoinChangeEffect, ClientBattleManager.Evt2String[EvtType.OnVictroyCoinChangeEffect], true);
            StartCoroutine(ChangeCoin(CoinGot - num, CoinGot));
        }
    }

    /// <summary>
    /// Over T = 1 s it posts the interpolated integer each frame; going from 0 to 500, it posts 250
    /// halfway through. Mathf.Lerp clamps t, so the last post equals endNum.
    /// </summary>
    IEnumerator ChangeCoin(int startNum, int endNum)
    {
        float T = 1f;
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / T;
            int value = (int)Mathf.Lerp(startNum, endNum, t);
            this.PostEvent(EvtType.OnVictoryCoinChange, ClientBattleManager.Evt2String[EvtType.OnVictoryCoinChange], value);
            yield return null;
        }
    }

    /// <summary>
    /// Resolves the caught hero by view id, and logs and returns if it has no EscapeRunner. The
    /// server rebroadcasts, then applies the catch, pays coins, removes the hero and checks for the
    /// end. A client skips heroes it already holds in catchedHeros and otherwise applies the catch
    /// locally and hides the chaser.
    /// </summary>
    [RPC]
    public void onHeroCatched(NetworkViewID catchedId, int lostCoin)
    {
        Hero heroComponet = this.GetComponentByViewID<Hero>(catchedId);
        EscapeRunner runner = heroComponet.GetComponent<EscapeRunner>();
        if (runner == null)
        {
            Spark.SparkLog.LogError("on script EscapeRunner on hero,view id:" + catchedId.id);
            return;
        }

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onHeroCatched", RPCMode.All, catchedId, lostCoin);

            if (heroComponet is AI)
            {
                heroComponet.setPropEffect("CatchedByBlackManEffect");
            }
            runner.ServerCatched(lostCoin);
            AddCoin(lostCoin);
            attachHero.battleManager.removeHero(heroComponet);
            StartCoroutine(CheckContinueGame());
        }
        else
        {
            if (catchedHeros.Contains(heroComponet))
            {
                return;
            }
            runner.Catched(attachHero);
            AddCoin(lostCoin);
            SparkSingleton<ClientBattleManager>.Instance.removeHero(heroComponet);
            SparkSingleton<ClientBattleManager>.Instance.AddBattleResultOnBlackManCatch(attachHero, heroComponet);
            if (heroComponet is Player || heroComponet is AI)
            {
                heroComponet.setPropEffect("CatchedByBlackManEffect");
            }
            StartCoroutine(Catching());

            this.PostEvent(EvtType.OnHeroCatched, ClientBattleManager.Evt2String[EvtType.OnHeroCatched], heroComponet);
        }
    }

    /// <summary>
    /// Marks the runner as tracked on the receiving side; the server rebroadcasts to all so that
    /// other clients apply it too.
    /// </summary>
    [RPC]
    public void onTrack(NetworkViewID trackHeroId)
    {
        Hero heroComponet = this.GetComponentByViewID<Hero>(trackHeroId);

        EscapeRunner runner = heroComponet.GetComponent<EscapeRunner>();
        if (runner != null)
        {
            runner.DisTrack(attachHero);
        }

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onTrack", RPCMode.All, trackHeroId);
        }
    }

    /// <summary>
    /// Mirror of onTrack that cancels tracking on the receiving side and rebroadcasts from the
    /// server.
    /// </summary>
    [RPC]
    public void onCancelTrack(NetworkViewID trackHeroId)
    {
        Hero heroComponet = this.GetComponentByViewID<Hero>(trackHeroId);

        EscapeRunner runner = heroComponet.GetComponent<EscapeRunner>();
        if (runner != null)
        {
            runner.CancleTrak(attachHero);
        }

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onCancelTrack", RPCMode.All, trackHeroId);
        }
    }

    /// <summary>
    /// Marks the runner as the chaser's target on the receiving side and rebroadcasts from the
    /// server.
    /// </summary>
    [RPC]
    public void onTrackTarget(NetworkViewID trackHeroId)
    {
        Hero heroComponet = this.GetComponentByViewID<Hero>(trackHeroId);

        EscapeRunner runner = heroComponet.GetComponent<EscapeRunner>();
        if (runner != null)
        {
            runner.OnTrackTarget(attachHero);
        }

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onTrackTarget", RPCMode.All, trackHeroId);
        }
    }

    /// <summary>
    /// Clears the runner's target mark on the receiving side and rebroadcasts from the server.
    /// </summary>
    [RPC]
    public void onCancelTrackTarget(NetworkViewID trackHeroId)
    {
        Hero heroComponet = this.GetComponentByViewID<Hero>(trackHeroId);

        EscapeRunner runner = heroComponet.GetComponent<EscapeRunner>();
        if (runner != null)
        {
            runner.CancelTrackTarget(attachHero);
        }

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "onCancelTrackTarget", RPCMode.All, trackHeroId);
        }
    }

    /// <summary>
    /// Adds the missile component only when none is held and sets this hero as owner. An AI chaser
    /// aims at a random other AI: the server draws from every AI, and a client draws only when
    /// slowDownForPlayer is set. With no other AI on such a client, the target is cleared.
    /// </summary>
    void PickUpMissile()
    {
        if (propMissile != null)
        {
            return;
        }
        propMissile = cachedGameObject.AddComponent(PropBase.PropId2Comp[PROP_ID]) as propMissile1;
        propMissile.MissileOwner = attachHero;
        if (attachHero is AI)
        {
            List<Hero> heroCom = null;

            if (SparkNetwork.isServer)
            {
                heroCom = new List<Hero>(attachHero.battleManager.Heros.FindAll(s => s is AI));
            }
            else
            {
                if (slowDownForPlayer)
                {
                    heroCom = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros.FindAll(s => s is AI));
                }
            }

            if (heroCom != null)
            {
                heroCom.Remove(attachHero);
                if (heroCom.Count > 0)
                {
                    propMissile.MissileTarget = heroCom.PickRandom();
                }
                else
                {
                    if (slowDownForPlayer)
                    {
                        propMissile.MissileTarget = null;
                    }
                }
            }
        }
    }
}
