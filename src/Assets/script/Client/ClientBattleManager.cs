/*
 * Holds the state of one race in a singleton that survives scene loads. It tracks which heroes are
 * still running, every hero added to the race, and a map from hero to account id that keys the
 * multiplayer result rows. Heroes join through addHero or addPVPHero, are ranked by their world x
 * position, and leave the running list when they finish or are removed. Finishing goes through
 * onGameFinish, PlayerFinishGame or the PVP finish methods, which share the isPlayerFinished guard
 * so the local player is settled once. Coroutines then slow time, play finish animations and
 * stories, report to the server, load a scene and pop a result menu. InitClientBattle must run
 * before each race to reset this shared state.
 */
using System.Collections.Generic;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Linq;
using UnityEngine;
using Spark;
using System.Collections;
using UnityEngine.SceneManagement;
///游戏战斗管理者
public class ClientBattleManager : SparkSingleton<ClientBattleManager> {

    /// <summary>
    /// Maps each event enum value to the string name used when posting notifications. The finish
    /// and run-slider posts index it directly, so an EvtType missing from this table throws
    /// KeyNotFoundException where it is posted.
    /// </summary>
    public static Dictionary<EvtType, string> Evt2String = new Dictionary<EvtType, string>()
{ 
    {EvtType.OnPlayerFinishGame,"OnPlayerFinishGame" },
    {EvtType.OnBattleMenuInitFinish,"OnBattleMenuInitFinish"},
    {EvtType.OnPlayerPickUpPropEvt,"OnPlayerPickUpPropEvt"},
    {EvtType.OnPlayerUsePropEvt,"OnPlayerUsePropEvt"},
    {EvtType.OnSkillValueChange,"OnSkillValueChange"},
    {EvtType.OnSkillValueAdd,"OnSkillValueAdd"},
    {EvtType.OnPetSkillValueChange,"OnPetSkillValueChange"},
    {EvtType.OnPropEffectAdd,"OnPropEffectAdd"},
    {EvtType.OnStaValueChange, "OnStaValueChange" },
    {EvtType.OnStaValueAdd, "OnStaValueAdd" },
    {EvtType.OnMissileTargetSelect, "OnMissileTargetSelect" },
    {EvtType.OnPetAdded, "OnPetAdded" },
    {EvtType.OnPetRemoved, "OnPetRemoved" },
    {EvtType.OnPlayerDie,"OnPlayerDie"},  
    {EvtType.OnGuideBtnClick, "OnGuideBtnClick"},
    {EvtType.OnSpeedUpEffectAdded, "OnSpeedUpEffectAdded"},
    {EvtType.OnFlyControlAdd, "OnFlyControlAdd"},
    {EvtType.OnFlyControlRemoved, "OnFlyControlRemoved"},
    {EvtType.OnBtnItemEnable, "OnBtnItemEnable"},
    {EvtType.OnBtnItemInit,"OnBtnItemInit" },
    {EvtType.OnRemoveProp, "OnRemoveProp"},
    {EvtType.OnBattleCaution, "OnBattleCaution"},
    {EvtType.OnBuffEffectAddText, "OnBuffEffectAddText"},
    {EvtType.OnBuffEffectAddIcon, "OnBuffEffectAddIcon"},
    {EvtType.OnBuffEffectInit, "OnBuffEffectInit"},
    {EvtType.OnBuffEffectActive, "OnBuffEffectActive"},
    {EvtType.OnBlackManSkillValueChange, "OnBlackManSkillValueChange"},
    {EvtType.OnBlackManEnergyAdd, "OnBlackManEnergyAdd"},
    {EvtType.OnBtnItemMaskChange, "OnBtnItemMaskChange"},
    {EvtType.OnBtnItemMaskChange1, "OnBtnItemMaskChange1"},
    {EvtType.OnBlackManTrack, "OnBlackManTrack"},
    {EvtType.OffBlackManTrack, "OffBlackManTrack"},
    {EvtType.OnBlackManWatchIn, "OnBlackManWatchIn"},
    {EvtType.OnBlackManWatchOut, "OnBlackManWatchOut"},
    {EvtType.OnVictoryCoinChange, "OnVictoryCoinChange"},
    {EvtType.OnVictroyCoinChangeEffect, "OnVictroyCoinChangeEffect"},
    {EvtType.OnCollectionItemActive, "OnCollectionItemActive"},
    {EvtType.OnShowRunSlider, "OnShowRunSlider"},
    {EvtType.OnHeroPropState, "OnHeroPropState"},
    {EvtType.OnHeroCatched, "OnHeroCatched"},
    {EvtType.OnCollectionItemCountChange, "OnCollectionItemCountChange"},
    {EvtType.OnChangeBtnItemIcon, "OnChangeBtnItemIcon"}
};
    /// <summary>
    /// Notification name that FinishCoroutine posts after a successful mist report; the server
    /// result is the argument.
    /// </summary>
    public static string EVENT_MIST_FINISH = "onMistFinished";
    /// <summary>
    /// Notification name that FinishCoroutine posts after a successful normal level report;
    /// result.IsHard is the argument.
    /// </summary>
    public static string EVENT_PVE_FINISH = "onPVEFinished";
    [HideInInspector]
    public float LevelDistance;
    [HideInInspector]
    public float MapStartPos;
    /// <summary>
    /// Race start time in seconds. PlayerFinishGame subtracts it from Time.time to get the duration
    /// reported to the server, and ShowPlayer subtracts it from Time.realtimeSinceStartup for the
    /// black-man result row.
    /// </summary>
    [HideInInspector]
    public float StartRaceTime;
    /// <summary>
    /// Set by PlayerFinishGame to the finish order, to 1 on teaching levels, or to -1 on a failed
    /// condition or timeout. ShowPlayer and popClearingMenu treat exactly 1 with the extra
    /// condition met as a win. InitClientBattle resets it to 0.
    /// </summary>
    [HideInInspector]
    public int FinishRank;
    /// <summary>
    /// Passed unchanged to reportMistResult when a mist level ends.
    /// </summary>
    [HideInInspector]
    public uint MistFriend; //当前乌托邦关卡好友 
    /// <summary>
    /// Static, so it survives instance replacement; sent with reportLevelResult for normal levels.
    /// </summary>
    public static string LevelToken { get; set; }
    public int MistStage { get; set; }
    public int MistLevel { get; set; }
    public List<int> MistTask { get; set; }
    /// <summary>
    /// Defaults to true. It selects the PVE or PVP branch for name colors, finish presentation and
    /// die-effect counting.
    /// </summary>
    bool isPVE = true;
    public bool IsPVE 
    { 
        get
        {
           return isPVE;
        } 
        set 
        {
            isPVE = value;
        }  
    }
    public Transform PVPPlayerCamera;
    // 游戏结束时的时间
    private float finishTime;
    // 是否启动了倒计时（最后一个角色达到终点）
    private bool isCountingDown = false;
    /// <summary>
    /// Shared guard for onGameFinishPVP, PlayerFinishGame and TimeOut: whichever sets it first
    /// wins, and later calls return early. It is cleared only by InitClientBattle.
    /// </summary>
    public bool isPlayerFinished { get; set; }
    /// <summary>
    /// Depth offset for hero views. It drops by 0.005 before each new hero is placed, so the first
    /// hero gets -0.015, the second -0.02, and no two share a depth.
    /// </summary>
    private float tansformZ = -.01f;
    // 已经完成比赛的人数
    private int finishCount = 0;
    public bool isPlayerStartRun { get; set; }
    public bool IsFinishWithPet { get; set; }
    /// <summary>
    /// Server result kept by FinishCoroutine so ShowStoryFinish can hand it to the settlement menu.
    /// </summary>
    private LevelCompleteResult completeResult;
    /// <summary>
    /// Returns the running-heroes list itself. Callers see removals as heroes finish, and they see
    /// the reordering done by GetUnfinishedRankedHeros.
    /// </summary>
    public List<Hero> Heros
    {
        get
        {
            return heros;
        }
    }
    #region PVP
    /// <summary>
    /// Every account in the PVP match, set by SetPVPHeroInfo. It must be set before
    /// InitClientBattle, because InitBattleResult builds one result row per entry.
    /// </summary>
    public AccountWaitInfo[] PVPHeroInfo;
    /// <summary>
    /// Heroes still racing. onGameFinish and removeHero take heroes out, and the AI coin refresh
    /// and SetAllHerosCatchedByBlackMan walk this list.
    /// </summary>
    private List<Hero> heros = new List<Hero>();
    /// <summary>
    /// Every hero added this race, finished or not. It stays populated for ranking and for hiding
    /// other heroes at the finish.
    /// </summary>
    private List<Hero> allHeros = new List<Hero>();
    /// <summary>
    /// Links a hero to the account id of its result row. Lookups through the indexer throw for
    /// heroes never registered by addPVPHero or the black-man mapping helpers.
    /// </summary>
    private Dictionary<Hero, int> Hero2UserId = new Dictionary<Hero, int>();
    /// <summary>
    /// Per-account outcome rows: rank, finish flag, catches, kills, coins and name color.
    /// InitBattleResult seeds them, and the finish, catch, kill and reward handlers update them.
    /// </summary>
    public List<PVPBattleResult> HeroBattleResult = new List<PVPBattleResult>();
    public void SetPVPHeroInfo(AccountWaitInfo[] all)
    {
        PVPHeroInfo = all;
    }
    /// <summary>
    /// SingleOrDefault returns null when no entry has the id and throws InvalidOperationException
    /// when two entries share it.
    /// </summary>
    public AccountWaitInfo GetHeroInfoById(int id)
    {
        return PVPHeroInfo.SingleOrDefault(s => s.id == id);
    }
    /// <summary>
    /// Finds the result row by account id, with the same null-or-throw behavior as GetHeroInfoById.
    /// </summary>
    public PVPBattleResult GetBattleResultById(int id)
    {
        return HeroBattleResult.SingleOrDefault(s => s.accountInfo.id == id);
    }
    /// <summary>
    /// Changes only unfinished AI rows, and only when rewardPVPType is 6. Rank starts at 3 and
    /// drops by one for each other unfinished row holding fewer victory coins. Example: an
    /// unfinished AI with 200 coins, beside unfinished rows with 100 and 300, ends at rank 2.
    /// </summary>
    private void ResetNotFinishAIRank(PVPBattleResult aiBattle)
    {
        if (aiBattle.isFinished) return;
        if (PVPPrepareMenu.rewardPVPType == 6)
        {
            aiBattle.rank = 3;
            for (int i = 0; i < HeroBattleResult.Count; i++)
            {
                if (HeroBattleResult[i] == aiBattle) continue;
                if (!HeroBattleResult[i].isFinished && HeroBattleResult[i].victoryCount < aiBattle.victoryCount) aiBattle.rank -= 1;
            }
        }
    }

    /// <summary>
    /// Marks the row of every hero still running as caught, unfinished and rank -1. Rows that are
    /// missing are skipped. Each running hero must be in Hero2UserId or the indexer throws.
    /// </summary>
    public void SetAllHerosCatchedByBlackMan()
    {
        for (int i = 0; i < heros.Count; i++)
        {
            int id = Hero2UserId[heros[i]];
            PVPBattleResult battleResult = HeroBattleResult.SingleOrDefault(s => s.accountInfo.id == id);
            if (battleResult == null) continue;
            battleResult.isCatched = true;
            battleResult.isFinished = false;
            battleResult.rank = -1;
        }
    }
    /// <summary>
    /// A ranked reward takes priority; the bounty reward is used only when the ranked one is null.
    /// In either case a user missing from the server data or flagged dropped gets rank 3; otherwise
    /// the server's finishOrder becomes the rank.
    /// </summary>
    public void UpdateHeroRank(RankPVPResult rReward, BountyPVPResult bReward)
    {
        if (rReward != null)
        {
            for (int i = 0; i < HeroBattleResult.Count; i++)
            {
                PVPBattleResult battleResult = HeroBattleResult[i];

                MatchDataExtra usr = rReward.matchDatas.FirstOrDefault(s => s.id == battleResult.accountInfo.id);
                if (usr == null || usr.dropped)
                {
                    battleResult.rank = 3;
                    continue;
                }
                battleResult.rank = usr.finishOrder;
            }
        }
        else if (bReward != null)
        {
            for (int i = 0; i < HeroBattleResult.Count; i++)
            {
                PVPBattleResult battleResult = HeroBattleResult[i];
                // AI rows never take server data in bounty mode; their rank comes from the
                // victory-coin comparison instead.
                if (battleResult.accountInfo.isAI)
                {
                    ResetNotFinishAIRank(battleResult);
                    continue;
                }
                MatchDataExtra usr = bReward.matchDatas.FirstOrDefault(s => s.id == battleResult.accountInfo.id);
                // This is a return, not a continue, so every row after the local player's keeps
                // the rank it already had.
                if (battleResult.accountInfo.id == UserData.Instance.id && battleResult.rank == -1) return; //是玩家且没完成
                if (usr == null || usr.dropped)
                {
                    battleResult.rank = 3;
                    continue;
                }
                battleResult.rank = usr.finishOrder;
            }
        }
    }
    /// <summary>
    /// After ResetBattleResultByVictoryCount, ranks are zero-based, so rank 0 is the top row.
    /// SingleOrDefault throws if two rows hold 0.
    /// </summary>
    public PVPBattleResult GetFirstRankResult()
    {
        return HeroBattleResult.SingleOrDefault(s => s.rank == 0);
    }
    /// <summary>
    /// Sorts finished rows before unfinished ones, then by rank ascending, and breaks ties by more
    /// victory coins first. Ranks are then reassigned from list position, starting at 0.
    /// </summary>
    public void ResetBattleResultByVictoryCount()
    {
        HeroBattleResult.Sort((a, b) =>
        {
            if (a.isFinished && !b.isFinished) return -1;
            if (!a.isFinished && b.isFinished) return 1;
            if (a.rank == b.rank)
            {
                return b.victoryCount - a.victoryCount;
            }
            return (int)a.rank - (int)b.rank;
        });
        // The black man is left out of the ranking: he gets 3 and every row after him moves up
        // one. Example: order A, BlackMan, C, D gives A 0, BlackMan 3, C 1, D 2.
        bool addBlackMan = false;
        for (int i = 0; i < HeroBattleResult.Count; i++)
        {
            if (addBlackMan) HeroBattleResult[i].rank = i - 1;
            else if (HeroBattleResult[i].accountInfo.isBalckMan)
            {
                addBlackMan = true; //黑人未参与排名
                HeroBattleResult[i].rank = 3;
            }
            else HeroBattleResult[i].rank = i;
        }
    }
    /// <summary>
    /// True as soon as any match entry is an AI.
    /// </summary>
    public bool IsAIInPVP
    {
        get
        {
            for (int i = 0; i < PVPHeroInfo.Length; i++)
            {
                if (PVPHeroInfo[i].isAI) return true;
            }
            return false;
        }
    }
   
    /// <summary>
    /// Returns -1 for null. A non-null hero missing from Hero2UserId throws KeyNotFoundException.
    /// </summary>
    public int GetPlayerId(Hero hero)
    {
        if (hero != null) return Hero2UserId[hero];
        return -1;
    }
    /// <summary>
    /// In PVP the color comes from the hero's result row, assigned in InitBattleResult. In PVE the
    /// local player gets the same (254,161,255) tint that InitBattleResult gives the local runner,
    /// and everyone else is white.
    /// </summary>
    public Color GetHeroFontColorByHero(Hero hero)
    {
        if (hero == null) return Color.white;
        if (!isPVE)
        {
            return HeroBattleResult.FirstOrDefault(x => x.accountInfo.id == GetPlayerId(hero)).nameColor;
        }
        else
        {
            if (hero is Player)
            {
                return new Color(254f / 255, 161f / 255, 1f);
            }
            return Color.white;
        }
    }
    /// <summary>
    /// Player takes the account name and AI takes its AIName. Any other hero is looked up in
    /// PVPHeroInfo by mapped id, where the last matching entry wins and no match leaves the name
    /// empty.
    /// </summary>
    public string GetHeroName(Hero hero, int nameLength)
    {
        string name = string.Empty;
        if (hero is Player) name = UserData.Instance.name;
        else if (hero is AI) name = (hero as AI).AIName;
        else
        {
            int id = GetPlayerId(hero);
            foreach (AccountWaitInfo info in PVPHeroInfo)
            {
                if (info.id == id) name = info.name;
            }
        }
        // Longer names are cut to nameLength and marked with "..". For example, "Runner12345" with
        // a limit of 10 becomes "Runner1234..".
        if (name.Length <= nameLength) return name;
        return name.Substring(0,nameLength) + "..";
    }
    /// <summary>
    /// Puts the truncated name between the Color2String form of the hero's color and a trailing
    /// "[-]"; the limit defaults to 10 characters.
    /// </summary>
    public string GetHeroNameWithColor(Hero hero,int nameLength =10)
    {
        string name = GetHeroName(hero, nameLength);
        Color color = GetHeroFontColorByHero(hero);
        return color.Color2String() + name + "[-]";
    }
#endregion
    // Use this for initialization
    void Awake()
    {
        // The first instance keeps itself across scene loads and subscribes to Hero.EFFECT_ADD. A
        // later duplicate destroys its own GameObject so only one manager holds race state.
        if (SparkSingleton<ClientBattleManager>.instance == null)
        {
            DontDestroyOnLoad(this);
            SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
        }
        else if (SparkSingleton<ClientBattleManager>.instance != this)
        {
            Destroy(cachedGameObject);
        }
    }
    /// <summary>
    /// Counts the heroes that have an account id mapped, not the entries in PVPHeroInfo.
    /// </summary>
    public int PVPReadyHero
    {
        get
        {
            return Hero2UserId.Count;
        }
    }

    /// <summary>
    /// For each server match entry, the quantity of reward item 10006 replaces victoryCount on the
    /// matching row. Entries lacking either the item or the row are skipped.
    /// </summary>
    public void AddVictoryCoinOnPvpResult(BountyPVPResult bReward)
    {
        foreach (MatchDataExtra usr in bReward.matchDatas)
        {
            BagItem bItem = usr.Rewards.SingleOrDefault(s => s.id == 10006);
            PVPBattleResult result = HeroBattleResult.SingleOrDefault(s => s.accountInfo.id == usr.id);
            if (result != null && bItem != null) result.victoryCount = bItem.quantity;
        }
    }
    /// <summary>
    /// Adds or updates the row for userId with its rank and time; rank -1 means the user did not
    /// finish.
    /// </summary>
    public void AddBattleResultOnFinish(int userId, int rank, float time)
    {
        AccountWaitInfo info = GetHeroInfoById(userId);
        PVPBattleResult result = HeroBattleResult.SingleOrDefault(s => s.accountInfo == info);
        // A new row counts as finished for any rank other than -1.
        if (result == null) HeroBattleResult.Add(new PVPBattleResult() { accountInfo = info, rank = rank, isFinished = rank == -1 ? false : true, finishTime = time });
        else
        {
            // An existing row counts as finished only for rank 0 or above.
            result.rank = rank;
            result.isFinished = rank >= 0;
            result.finishTime = time;
        }
    }
    /// <summary>
    /// Both heroes must be mapped, or nothing is recorded. The black man's catch count goes up by
    /// one, and a new row starts at 1.
    /// </summary>
    public void AddBattleResultOnBlackManCatch(Hero blackman, Hero catched)
    {
        if (!Hero2UserId.ContainsKey(blackman)) return;
        if (!Hero2UserId.ContainsKey(catched)) return;
        int blackmanId = Hero2UserId[blackman];
        int catchedId = Hero2UserId[catched];
        AccountWaitInfo blackmanInfo = GetHeroInfoById(blackmanId);
        AccountWaitInfo catchedInfo = GetHeroInfoById(catchedId);
        PVPBattleResult result = HeroBattleResult.SingleOrDefault(s => s.accountInfo == blackmanInfo);
        if (result == null) HeroBattleResult.Add(new PVPBattleResult() { accountInfo = blackmanInfo, catchedHeroCount = 1 });
        else result.catchedHeroCount++;
        // The caught hero's victoryCount is replaced by the coins its EscapeRunner had collected
        // at the moment of capture.
        int victoryCountCatched = catched.GetComponent<EscapeRunner>().coinGot;
        result = HeroBattleResult.SingleOrDefault(s => s.accountInfo == catchedInfo);
        if (result == null) HeroBattleResult.Add(new PVPBattleResult() { accountInfo = catchedInfo, isCatched = true, victoryCount = victoryCountCatched });
        else
        {
            result.isCatched = true;
            result.victoryCount = victoryCountCatched;
        }
    }

    /// <summary>
    /// Adds one to killOtherCount for the killer's row, creating the row at 1 if needed; an
    /// unmapped killer is ignored.
    /// </summary>
    public void AddBattleResultHeroDie(Hero killHero)
    {
        if (!Hero2UserId.ContainsKey(killHero)) return;
        int killerId = Hero2UserId[killHero];
        AccountWaitInfo killInfo = GetHeroInfoById(killerId);
        PVPBattleResult result = HeroBattleResult.SingleOrDefault(s => s.accountInfo == killInfo);
        if (result == null) HeroBattleResult.Add(new PVPBattleResult() { accountInfo = killInfo, killOtherCount = 1 });
        else result.killOtherCount++;
    }
    /// <summary>
    /// Runs only in PVP and only for die debuffs. It credits the debuff's owner with one
    /// killOtherPlayerCount and refreshes that hero's speed level on the battle menu.
    /// </summary>
    public void onEffectAdd(SparkEvent e)
    {
        if (IsPVE) return;
        DebuffEffectData arg = (DebuffEffectData)e.arg;
        if (arg.isDie) //是死亡buff
        {
            Debug.LogWarning("die:" + arg.target.networkView.viewID + ",owner=" + arg.owner.networkView.viewID);
            BattleMenuLogic battleMenu = SparkSingleton<UIManager>.instance.getMenu<BattleMenuLogic>();
            if (battleMenu != null)
            {
               battleMenu.StartCoroutine(battleMenu.UpdateHeroPadSpeedLevel(arg.owner));
            }
            Hero hero = arg.owner;
            if (!Hero2UserId.ContainsKey(hero)) return;
            int userId = Hero2UserId[hero];
            AccountWaitInfo killInfo = GetHeroInfoById(userId);
            PVPBattleResult result = HeroBattleResult.SingleOrDefault(s => s.accountInfo == killInfo);
            if (result == null)
            {
                result = new PVPBattleResult() { accountInfo = killInfo, killOtherPlayerCount = 1 };
                HeroBattleResult.Add(result);
            }
            else result.killOtherPlayerCount++;
            // Because the test is >= 3, the broadcast fires on the third kill and again on every
            // kill after it.
            if(result.killOtherPlayerCount >= 3) {
                string name = GetHeroName(hero, 10);
                Color color = GetHeroFontColorByHero(hero);
                BroadcastManager.Instance.PopMessage("1012", name, color);
            }
        }
    }
    
    /// <summary>
    /// PVP处理踢人成功
    /// </summary>
    /// <param name="player"></param>
    public void LoseGamePVP(Hero player)
    {
        // Rank -1 makes the OnPlayerFinishGame notification carry a loss. The AI coin totals are
        // then refreshed from their components.
        onGameFinishPVP(player, -1);
        AddVictoryCoinToAllAI();
    }
    /// <summary>
    /// PVP处理普通完成
    /// </summary>
    /// <param name="player"></param>
    public void FinishGamePVP(Hero player)
    {
        // The battle countdown is stopped before finishing so a hard-mode timeout cannot fire
        // afterwards. Then come the default rank 1, the AI coin refresh and, if present, the
        // runner's GameOver.
        BattleMenuLogic menu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
        if (menu != null) menu.DisableCountDown();
        onGameFinishPVP(player);
        AddVictoryCoinToAllAI();
        EscapeRunner er = player.GetComponent<EscapeRunner>();
        if (er != null) er.GameOver();
    }
    /// <summary>
    /// 终点碰撞处理
    /// </summary>
    public void OnColliderEndPointPVP(Hero player)
    {
        //这段代码移到coroutine的第一行执行太晚了，
        //player可能已经走出終點碰撞区域导致变成false。所以放在这
        if(player.mounting) {
            IsFinishWithPet = true;
        }
        // Runs the normal PVP finish once the mounted state has been captured above.
        FinishGamePVP(player);
    }
    /// <summary>
    /// Acts only for the local Player and only once per race. It starts ShowPlayer alone, without
    /// the clearing-menu chain, and plays the complete sound whatever the rank.
    /// </summary>
    private void onGameFinishPVP(Hero player,int rank = 1)
    {
        if (player is Player)
        {
            if (isPlayerFinished) return; //单机已本地结束
            isPlayerFinished = true;
            BroadcastManager.Instance.DisableMessage();
            player.RunStatus = Hero.HeroRunStatus.Finish;
            StartCoroutine(ShowPlayer(player));
            this.postNotification(Evt2String[EvtType.OnPlayerFinishGame], rank);
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.complete);
            StartCoroutine(playFinishEffect());
        }
    }
    /// <summary>
    /// False for the 1.5 seconds after a PVP finish, then true.
    /// </summary>
    [HideInInspector]
    public bool isPlayEffectFinshed;


    /// <summary>
    /// WaitForSeconds counts scaled time. ShowPlayer's slow motion stretches this wait to about 4.5
    /// real seconds: 3 s for the slowed 0.03 s plus the remaining 1.47 s.
    /// </summary>
    IEnumerator playFinishEffect()
    {
        isPlayEffectFinshed = false;
        yield return new WaitForSeconds(1.5f);
        isPlayEffectFinshed = true;
    }
    /// <summary>
    /// Ignores heroes no longer running, so a second finish call for the same hero does nothing.
    /// finishCount is incremented first, so the first finisher has order 1.
    /// </summary>
    public void onGameFinish(Hero player)
    {
        if (!heros.Contains(player)) return;
        finishCount++;
        SparkLog.Log("player " + player.GetInstanceID() + " finish game,rank = " + finishCount);
        SparkNotificationExtension.PostEvent(this, EvtType.OnPlayerFinishGame, "onPlayerFinishGame", new EndPointCheck.EndPointColInfo()
        {
            hero = player,
            order = finishCount,
            level = SparkSingleton<PVELevelConfig>.Instance.level
        });
        player.setPropEffect("FinishEffect");
        player.RunStatus = Hero.HeroRunStatus.Finish;
        heros.Remove(player);

        if (player is Player)
        {
            // The condition check runs after the teaching override, so a failed extra condition
            // turns even a teaching finish into -1.
            int rank = finishCount;
            if (SparkSingleton<PVELevelConfig>.Instance.IsTeachLevel)
            {
                rank = 1;
            }
            if (!SparkSingleton<PVELevelConfig>.Instance.IsExtraConditionMet)
            {
                SparkSingleton<PVELevelConfig>.Instance.SetCondtionFail();
                rank = -1;
            }
            PlayerFinishGame(player, rank);
        }
        else
        {
            //如果只开启了困难模式，游戏结束10s则认为失败
            if (UserConfig.Instance.IsOnlyHardMode)
            {
                // Only the first non-player finisher reaches the hard-mode check. The flag is set
                // before the hardMode test, so a level whose first hardMode entry is 4 never
                // starts the countdown at all.
                if (isCountingDown) return;
                isCountingDown = true;
                int pLevel = SparkSingleton<PVELevelConfig>.Instance.level;
                List<int> hardMode = StageConfig.Instance[pLevel].hardMode;
                if (hardMode[0] == 4) return;
                BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
                // The deadline is in milliseconds: whole seconds since startup times 1000, plus
                // 10000, so TimeOut fires about ten seconds later.
                if(battleMenu != null)
                battleMenu.startCountDown((ulong)Time.realtimeSinceStartup * 1000 + 10000, TimeOut, true);
            }
        }
        // Every finisher, player or not, notifies its EscapeRunner if it has one.
        EscapeRunner er = player.GetComponent<EscapeRunner>();
        if (er != null) er.FinishGame();
    }
    /// <summary>
    /// pve困难模式时间到
    /// </summary>
    private void TimeOut()
    {
        // Does nothing if the player already finished. Otherwise it forces the finish, marks the
        // level condition failed and settles the player with rank -1.
        if (isPlayerFinished) return;
        ((Player)Player.Instance).RunStatus = Hero.HeroRunStatus.Finish;
        SparkSingleton<PVELevelConfig>.Instance.SetCondtionFail();
        this.PlayerFinishGame(Player.Instance, -1);
    }
    /// <summary>
    /// Records the rank and the race duration, then runs PlayHeroFinish. Sounds: -1 plays lose;
    /// rank 1, or any rank in hard mode, plays complete; for example, rank 2 in normal mode plays
    /// lose.
    /// </summary>
    public void PlayerFinishGame(Hero player, int rank)
    {
        if (isPlayerFinished) return;
        isPlayerFinished = true;
        FinishRank = rank;
        finishTime = Time.time - StartRaceTime;
        StartCoroutine(PlayHeroFinish(player));
        this.postNotification(Evt2String[EvtType.OnPlayerFinishGame], rank);
        //播放音效
        if (rank == -1) SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.lose);
        else if (rank == 1 || UserConfig.Instance.IsHardMode()) SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.complete);
        else SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.lose);
    }
    /// <summary>
    /// Only level 10001 is handled: its TeachLevel component loads the next scene, and the method
    /// returns true.
    /// </summary>
    private bool SpecailLevelProc(int level)
    {
        if (level == 10001)
        {
            SparkSingleton<PVELevelConfig>.Instance.cachedGameObject.GetComponent<TeachLevel>().LoadNextSence();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs in sequence: the finish presentation completes before any story or result menu starts.
    /// </summary>
    private IEnumerator PlayHeroFinish(Hero hero)
    {
        yield return StartCoroutine(ShowPlayer(hero));
        yield return StartCoroutine(popClearingMenu());
    }
    private IEnumerator ShowPlayer(Hero hero)
    {
        // Unloads preloaded resources before presenting the finish.
        SparkSingleton<PreLoadManager>.Instance.UnLoadRes();
        // Keeps horizontal speed and clears vertical speed.
        hero.cachedRigidBody2D.velocity = Vector2.right * hero.cachedRigidBody2D.velocity.x;

        // In PVE every other hero, managed or not, is hidden so only the local player stays
        // visible.
        if (isPVE)
        {
            if(allHeros != null) {
                foreach (Hero ai in allHeros)
                {
                    if (ai != null && ai != Player.Instance)
                    {
                        ai.gameObject.SetActive(false);
                    }
                }
            }
            if(_herosNotManaged != null) {
                foreach (Hero ai in _herosNotManaged)
                {
                    if (ai != null)
                    {
                        ai.gameObject.SetActive(false);
                    }
                }
            }
        }
        // Time drops to 1 percent, and fixedDeltaTime scales with it to 0.0002 s so physics stays
        // smooth. The 0.03 s scaled wait lasts about 3 real seconds before the 0.02 s step is
        // restored.
        Time.timeScale = 0.01f;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        yield return new WaitForSeconds(0.03f);
        Time.timeScale = 1;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        const float waitTime = 0.5f;
        
        if (isPVE)
        {
            // Black-man PVE reuses the PVP result flow: the local row is recorded with FinishRank
            // and shown in the PVP result menu.
            if (PlayerConfig.Instance != null && PlayerConfig.Instance.isBlackManMode && PlayerConfig.Instance.NeedBlackManFinishMenu)
            {
                AddBattleResultOnFinish((int)UserData.Instance.id, FinishRank, Time.realtimeSinceStartup - StartRaceTime);
                PopPVPResultMenu();
            }
            else
            {
                BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
                if (battleMenu != null)
                {
                    battleMenu.GetComponent<Animator>().Play("UIFadeOut");
                    battleMenu.DisableFinishEffect();
                }
                // The wait below is 0.5 × 2 = 1 second. The hero freezes in StandBy only when this
                // level is at or beyond the best reached and its end story has not yet been shown.
                if (FinishRank == 1 && SparkSingleton<PVELevelConfig>.Instance.IsExtraConditionMet)
                {
                    //播放英雄炫耀动作    
                    yield return new WaitForSeconds(waitTime * _timeFactor);
                    if (UserData.Instance.bestLevel <= SparkSingleton<PVELevelConfig>.instance.level &&
                        SparkSingleton<PVELevelConfig>.Instance.MainStroyIdEnd !=0 && 
                        !LocalStoryConfig.Instance.IsShowed(SparkSingleton<PVELevelConfig>.Instance.MainStroyIdEnd))
                    {
                        hero.CanStand = false;
                        hero.currentAnimator.Play("StandBy");                       
                    }
                }
                else
                {
                    // Losing path: the black mask appears, and after 1 s the die animation plays.
                    // After 2 more seconds the battle menu closes.
                    GameObject blackMask = battleMenu.transform.FindChild("blackMask").gameObject;
                    blackMask.SetActive(true);
                    yield return new WaitForSeconds(waitTime * _timeFactor);
                    hero.CanStand = false;
                    hero.currentAnimator.Play("die");               

                    yield return new WaitForSeconds(1 * _timeFactor);
                    SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
                }
            }
        }
        else
        {
            // PVP waits 1.5 seconds before closing the battle menu.
            yield return new WaitForSeconds(1.5f);
            SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
        }
        SparkSingleton<AudioManager>.Instance.StopMusic();
        
    }
    /// <summary>
    /// Runs only in PVE, after the win story. A hero frozen in StandBy waits an extra second before
    /// running again; then after 2 seconds the battle menu closes.
    /// </summary>
    private IEnumerator ShowStoryCallBack()
    {
        if (!isPVE) yield break;
        BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
            GameObject blackMask = battleMenu.transform.FindChild("blackMask").gameObject;
            blackMask.SetActive(true);
          
            if(!Player.Instance.CanStand) yield return new WaitForSeconds(0.5f * _timeFactor); 
            Player.Instance.CanStand = true;              
            Player.Instance.currentAnimator.Play("run");               
            yield return new WaitForSeconds(1 * _timeFactor);
            SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
    }
    /// <summary>
    /// Branches are checked in order: black-man mode, mist mode, teaching level, win, then loss.
    /// Win and loss both end in PopFinishMenu and its server report.
    /// </summary>
    private IEnumerator popClearingMenu()
    {
        if (PlayerConfig.Instance != null && PlayerConfig.Instance.isBlackManMode && PlayerConfig.Instance.NeedBlackManFinishMenu)
        {
            yield return StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryOnFinish(true, null));
            // Started rather than awaited, so this coroutine ends while the teaching report
            // continues on its own.
            StartCoroutine(ReportTeachLevel());
            yield break;
        }
        if (UserConfig.Instance.IsMistMode) yield return StartCoroutine(FinishCoroutine());
        else if (SparkSingleton<PVELevelConfig>.Instance.IsTeachLevel)
        {
            yield return StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryOnFinish(true, null));
            SpecailLevelProc(SparkSingleton<PVELevelConfig>.Instance.level);
        }
        else if (FinishRank == 1 && SparkSingleton<PVELevelConfig>.Instance.IsExtraConditionMet)
        {
             yield return StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryOnFinish(true, null));
             yield return StartCoroutine(ShowStoryCallBack());           
             PopVictroyMenu();
        }
        else
        {
            yield return StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryOnFinish(false, null));
            PopFinishMenu();
        }
        
    }
    /// <summary>
    /// Goes through the singleton instance and ends in the same FinishCoroutine as the loss path.
    /// </summary>
    private void PopVictroyMenu()
    {
        SparkSingleton<ClientBattleManager>.Instance.PopFinishMenu();
    }
    /// <summary>
    /// The level name picks the level index and coin amount; an unrecognised name keeps index 1 and
    /// 480 coins. On success the settlement menu is shown with bounty type 6. On failure the new UI
    /// scene loads.
    /// </summary>
    private IEnumerator ReportTeachLevel()
    {
        int victoryCoin = 480;
        int levelIndex = 1;
        switch (BlackManMatchingMenu.PVELevelName)
        {
            case "Teach_0_1":
                levelIndex = 1;
                victoryCoin = 1100;
                break;
            case "Teach_0_2":
                levelIndex = 2;
                victoryCoin = 1100;
                break;
            case "Teach_0_3":
                levelIndex = 3;
                victoryCoin = 1500;
                break;
        }
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.reportTeachLevelResult(levelIndex, victoryCoin, (success, result) =>
        {
            if (result.Success)
            {
                // Reward item 10008 is removed before the rewards are copied into the bounty shown
                // in the settlement menu.
                BagItem car = result.Rewards.SingleOrDefault(s => s.id == 10008);
                if (car != null)
                {
                    result.Rewards.Remove(car);
                }
                // Copied before items 10000 and 10005 are removed below, so the bounty still lists
                // them while the special-item processing does not.
                List<BagItem> rewards = new List<BagItem>();
                rewards.AddRange(result.Rewards);
                BountyPVPResult bounty = new BountyPVPResult();
                bounty.matchDatas.Add(new MatchDataExtra()
                {
                    finished = true,
                    id = (int)UserData.Instance.id,
                    Rewards = rewards
                });
                PVPBattleResult battleResult = HeroBattleResult.SingleOrDefault(s => s.accountInfo.id == UserData.Instance.id);
                battleResult.victoryCount = victoryCoin;
                AddVictoryCoinToAllAI();
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                BagItem coin = result.Rewards.SingleOrDefault(s => s.id == 10000);
                BagItem diamond = result.Rewards.SingleOrDefault(s => s.id == 10005);
                if (coin != null) result.Rewards.Remove(coin);
                if (diamond != null) result.Rewards.Remove(diamond);
                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);
                // A non-additive LoadScene completes on the next frame, so the settlement menu
                // lookup below still runs in this frame.
                SceneManager.LoadScene("Client_Empty");
                GameEndSettlementMenuLoigc SettlementMeu = SparkSingleton<UIManager>.Instance.getMenu<GameEndSettlementMenuLoigc>();
                SettlementMeu.PVP_ModeResult(null, bounty, 6);
            }
            else
            {
                SceneManager.LoadScene("Client_NewUI");
            }
        }
        ));
    }
    /// <summary>
    /// Walks the running list, so heroes that already finished keep the coin value they had.
    /// </summary>
    private void AddVictoryCoinToAllAI()
    {
        for (int i = 0; i < heros.Count; i++)
        {
            AddVictoryCoinToAI(heros[i]);
        }
    }
    /// <summary>
    /// The hero must be in Hero2UserId. A hero without a result row is skipped, and one with
    /// neither component gets 0.
    /// </summary>
    public void AddVictoryCoinToAI(Hero heroAI)
    {
        int id = Hero2UserId[heroAI];
        PVPBattleResult battleResult = HeroBattleResult.SingleOrDefault(s => s.accountInfo.id == id);
        if (battleResult == null) return;
        int victoryCount = 0;
        EscapeBlackMan eb = heroAI.GetComponent<EscapeBlackMan>();
        EscapeRunner er = heroAI.GetComponent<EscapeRunner>();
        if (eb != null) victoryCount = eb.CoinGot;
        // Read after the black-man component, so a hero carrying both gets its runner coin count.
        if (er != null) victoryCount = er.coinGot;
        battleResult.victoryCount = victoryCount;
    }
    /// <summary>
    /// Fire-and-forget entry point for the server report.
    /// </summary>
    public void PopFinishMenu()
    {
        StartCoroutine(FinishCoroutine());
    }
    /// <summary>
    /// Reports the result for mist or normal play. After the report coroutine returns, whatever its
    /// outcome, daily and growth task status are sent and the normal screen sleep setting is
    /// restored.
    /// </summary>
    private IEnumerator FinishCoroutine()
    {
        // 提交结果
        if (UserConfig.Instance.IsMistMode)
        {
            // The first status entry carries the finish order. It is removed, so the server
            // receives the order separately from the remaining conditions.
            List<LevelConditionStatus> lcs = SparkSingleton<PVELevelConfig>.Instance.GetStatus();
            int order = lcs[0].Status;
            lcs.RemoveAt(0);
            yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.reportMistResult(order, 0, 0, 0, MistFriend,
                lcs, result =>
                {
                    int pveLevel = SparkSingleton<PVELevelConfig>.Instance.level;
                    if (result.Success)
                    {
                        // Mist level 0 counts one more game played, and level 2 marks the gold run
                        // as played. Stage -1 is then stored on the mist info.
                        if (UserData.Instance.MistInfo.level == 0) UserData.Instance.mistGamePlayed++;
                        if (UserData.Instance.MistInfo.level == 2) UserData.Instance.mistGoldPlayed = true;
                        UserData.Instance.MistInfo.stage = -1;
                        UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy,
                            result.Stamia);

                        UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);
                        SparkSingleton<UIManager>.Instance.popMenu<ChampionClearingMenuLogic>("ChampionClearingMenu",
                            true).setValue(order, SparkSingleton<PVELevelConfig>.Instance.level, result);
                        SparkNotificationExtension.PostEvent(this, EVENT_MIST_FINISH, EVENT_MIST_FINISH,
                            result);
                        SceneManager.LoadScene("Client_Empty");

                    }
                    else
                    {
                        SceneManager.LoadScene("Client_NewUI");
                        SparkSingleton<UIManager>.Instance.popMenu<LoseMenuLogicPVE>("LoseMenuPVE",
                            true).PVELevel = pveLevel;
                    }
                }));
        }
        else
        {
            // Finish time goes in milliseconds: for example, 12.345 s is sent as 12345.
            yield return
                StartCoroutine(
                    SparkSingleton<URRestClient>.Instance.reportLevelResult(LevelToken,
                        SparkSingleton<PVELevelConfig>.Instance.GetStatus(), (int) (finishTime*1000), (success, result) =>
                        {
                            int pveLevel = SparkSingleton<PVELevelConfig>.Instance.level;
                            if (result.Success)
                            {
                                //更新关卡完成数目
                                var lf = UserData.Instance.LevelFarmData.FirstOrDefault(l =>
                                    l.level == SparkSingleton<PVELevelConfig>.Instance.level);
                                // Each level keeps separate clear counts: count2 for hard clears
                                // and count for the rest.
                                if (lf == null)
                                {
                                    lf = new LevelFarm
                                    {
                                        level = (ushort) SparkSingleton<PVELevelConfig>.Instance.level
                                    };
                                    UserData.Instance.LevelFarmData.Add(lf);
                                }
                                if (result.IsHard) lf.count2++;
                                else lf.count++;
                                // Compared before the best values are overwritten below. The
                                // best-record flag is true whenever the server's best differs from
                                // the locally stored one.
                                if (UserConfig.Instance.IsNormalMode)
                                    LevelSelectMenuLogic.isBestLevel = result.BestLevel ==
                                                                       UserData.Instance.bestLevel
                                        ? false
                                        : true;
                                else
                                    LevelSelectMenuLogic.isBestLevel = result.StarBestLevel ==
                                                                       UserData.Instance.starBestLevel
                                        ? false
                                        : true; //是否是最佳记录
                                UserData.Instance.bestLevel = result.BestLevel;
                                UserData.Instance.starBestLevel = result.StarBestLevel;
                                //更新用户最佳成绩
                                var level = UserData.Instance.Levels.SingleOrDefault(s =>
                                    s.level == pveLevel);

                                if (level != null)
                                {
                                    // Stars only ever rise; a lower server value leaves the stored
                                    // one.
                                    if (level.easyStar < (byte)result.easyStar)
                                        level.easyStar = (byte)result.easyStar;
                                    // With exactly three task statuses, the list records only
                                    // newly completed tasks. Example: task0 already done and
                                    // server status [1,1,0] gives [false, true, false].
                                    if (result.TaskCompleteStatus != null && result.TaskCompleteStatus.Count == 3)
                                    {
                                        LevelSelectMenuLogic.completeLevelTask = new List<bool>();

                                        if (!level.task0)
                                        {
                                            level.task0 = result.TaskCompleteStatus[0] == 1;
                                            LevelSelectMenuLogic.completeLevelTask.Add(level.task0);
                                        }
                                        else
                                            LevelSelectMenuLogic.completeLevelTask.Add(false);
                                        if (!level.task1)
                                        {
                                            level.task1 = result.TaskCompleteStatus[1] == 1;
                                            LevelSelectMenuLogic.completeLevelTask.Add(level.task1);
                                        }
                                        else
                                            LevelSelectMenuLogic.completeLevelTask.Add(false);
                                        if (!level.task2)
                                        {
                                            level.task2 = result.TaskCompleteStatus[2] == 1;
                                            LevelSelectMenuLogic.completeLevelTask.Add(level.task2);
                                        }
                                        else
                                            LevelSelectMenuLogic.completeLevelTask.Add(false);
                                    }
                                }
                                else
                                {
                                    // A first clear creates the level record, with task flags only
                                    // when three statuses arrived.
                                    if (result.TaskCompleteStatus != null && result.TaskCompleteStatus.Count == 3)
                                    {
                                        level = new LevelData
                                        {
                                            easyStar = (byte)result.easyStar,
                                            level = (ushort) pveLevel,
                                            task0 = result.TaskCompleteStatus[0] == 1,
                                            task1 = result.TaskCompleteStatus[1] == 1,
                                            task2 = result.TaskCompleteStatus[2] == 1,
                                        };
                                    }
                                    else
                                    {
                                        level = new LevelData
                                        {
                                            easyStar = (byte)result.easyStar,
                                            level = (ushort) pveLevel
                                        };
                                    }
                                    UserData.Instance.Levels.Add(level);
                                }
                                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy,result.Stamia);
                                //更新系统物品
                                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);

                                SparkNotificationExtension.PostEvent(this, EVENT_PVE_FINISH, EVENT_PVE_FINISH,
                                    result.IsHard);

                                // Stored before ShowStoryFinish starts, because that coroutine
                                // reads it.
                                completeResult = result;
                                StartCoroutine(ShowStoryFinish());
                            }
                            else
                            {
                                SceneManager.LoadScene("Client_NewUI");
                                SparkSingleton<UIManager>.Instance.popMenu<LoseMenuLogicPVE>("LoseMenuPVE",
                                    true).PVELevel = pveLevel;
                            }
                        }));
        }
        SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus();
        SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

    }
    /// <summary>
    /// Loads the empty scene, then pops the game result menu with the stored server result and the
    /// current level.
    /// </summary>
    private IEnumerator ShowStoryFinish()
    {
        SceneManager.LoadScene("Client_Empty");
        GameEndSettlementMenuLoigc SettlementMeu = SparkSingleton<UIManager>.instance.popMenu<GameEndSettlementMenuLoigc>("GameResultMenu", true);
        SettlementMeu.PVE_ModeResult(completeResult, SparkSingleton<PVELevelConfig>.instance.level);

        yield return null;
    }
    /// <summary>
    /// Resets counters, flags, hero lists, the id map and the result rows for a new race.
    /// PVPHeroInfo is read and left as it is, so SetPVPHeroInfo must run first in PVP.
    /// </summary>
    public void InitClientBattle()
    {
        
        SparkLog.Log("client battle manager init, time = " + Time.time);
        LevelDistance = 0;
        MapStartPos = 0;
        StartRaceTime = 0;
        finishTime = 0;
        isCountingDown = false;

        finishCount = 0;
        FinishRank = 0;
        tansformZ = -.01f;
        isPlayerFinished = false;
        isPlayerStartRun = false;
        IsFinishWithPet = false;
        heros.Clear();
        allHeros.Clear();
        Hero2UserId.Clear();
        InitBattleResult();
    }

    /// <summary>
    /// Creates one result row per match account at rank -2. Black men are white, the local runner
    /// gets the pink tint, and every other runner draws a distinct color from indices 2 to 4.
    /// </summary>
    private void InitBattleResult()
    {
        List<Color> colorList = new List<Color>()
        {
            new Color(255f/255, 255f/255, 255f/255,1),
            new Color(254f/255, 161f/255, 1f,1),
            new Color(255f/255, 232f/255, 124f/255,1),
            new Color(129f/255, 206f/255,255f/255,1),
            new Color(128f/255, 1f, 155f/255,1),
        };
        Color c;
        HeroBattleResult.Clear();
        // Without match info the rows stay empty.
        if (PVPHeroInfo == null) return;
        for (int i = 0; i < PVPHeroInfo.Length; i++)
        {
            if (PVPHeroInfo[i].id == UserData.Instance.UserID)
            {
                if (PVPHeroInfo[i].isBalckMan) c = colorList[0];
                else c = colorList[1];
            }
            else if (PVPHeroInfo[i].isBalckMan) c = colorList[0];
            else
            {
                // The color drawn is removed from the list, so two runners never share a color.
                int r = UnityEngine.Random.Range(2, colorList.Count);
                c = colorList[r];
                colorList.RemoveAt(r);
            }
            HeroBattleResult.Add(new PVPBattleResult()
                {
                    accountInfo = PVPHeroInfo[i],
                    rank = -2,
                    catchedHeroCount = 0,
                    isCatched = false,
                    isFinished = false,
                    finishTime = 0,
                    victoryCount = 0,
                    nameColor = c
                });
        }

    }
    /// <summary>
    /// The black man's id is removed from the candidate ids 1, 2 and 3. The BlackMan_1 AI gets that
    /// id, other AIs take random remaining ids, and the Player gets its account id.
    /// </summary>
    public void InitInfoForBlackManModePVE()
    {
        if (PVPHeroInfo == null) return;
        // SingleOrDefault requires at most one black-man entry.
        int blackManHeroId = (int)(PVPHeroInfo.SingleOrDefault(s => s.isBalckMan).id);
        List<int> heroIds = new List<int>() { 1, 2, 3 };
        heroIds.Remove(blackManHeroId);
        for (int i = 0; i < heros.Count; i++)
        {
            if (heros[i] is AI)
            {
                if ((heros[i] as AI).AIView == HeroView.BlackMan_1)
                {
                    Hero2UserId.Add(heros[i], blackManHeroId);
                    heroIds.Remove(blackManId);
                }
                else
                {
                    // Each id taken is removed so no two AIs share one; Dictionary.Add throws for
                    // a hero that is already mapped.
                    int id = heroIds.PickRandom();
                    Hero2UserId.Add(heros[i], id);
                    heroIds.Remove(id);
                }
            }
            else if (heros[i] is Player)
            {
                Hero2UserId.Add(heros[i], (int)UserData.Instance.id);
            }
        }

    }
    /// <summary>
    /// Gives the hero the lowest id among 1, 2 and 3 not used by another mapping. Example: with 2
    /// taken, the hero gets 1. Nothing is added when all three are taken.
    /// </summary>
    public void AddHero2UserInfoForBalckMan(Hero hero)
    {
        List<int> heroIds = new List<int>() { 1, 2, 3 };
        foreach (KeyValuePair<Hero, int> h2u in Hero2UserId)
        {
            if (h2u.Value != UserData.Instance.id) heroIds.Remove(h2u.Value);
        }
        if (heroIds.Count > 0) Hero2UserId.Add(hero, heroIds[0]);

    }
    /// <summary>
    /// Set together with blackMan by SetPVPBlackMan. The black man is registered only later, by
    /// AddPVPBlackMan.
    /// </summary>
    private int blackManId;
    public void SetPVPBlackMan(Hero hero, int userId)
    {
        blackMan = hero;
        blackManId = userId;
    }
    private Hero blackMan;
    /// <summary>
    /// Registers the stored black man, then posts OnShowRunSlider with that hero; nothing happens
    /// before SetPVPBlackMan.
    /// </summary>
    public void AddPVPBlackMan()
    {
        if (blackMan == null) return;
        addPVPHero(blackMan, blackManId);
        SparkNotificationExtension.PostEvent(this, EvtType.OnShowRunSlider, Evt2String[EvtType.OnShowRunSlider], blackMan);
    }
    /// <summary>
    /// The first id mapped for a hero is kept; later calls do not replace it.
    /// </summary>
    public void addPVPHero(Hero hero, int userId)
    {
        addHero(hero);
        if (!Hero2UserId.ContainsKey(hero))
            Hero2UserId.Add(hero, userId);
    }
    /// <summary>
    /// Uses allHeros for de-duplication, so a hero that finished or was removed cannot be re-added
    /// to the running list.
    /// </summary>
    public void addHero(Hero oneHero)
    {

        SparkLog.Log("hero added" + oneHero + ", time = " + Time.time);
        if (!allHeros.Contains(oneHero))
        {
                heros.Add(oneHero);
                allHeros.Add(oneHero);
                // The depth is lowered before placement, giving each new hero a unique view depth.
                tansformZ -= .005f;
            oneHero.viewTrans.transform.localPosition = new Vector3(0, 0, tansformZ);
        }
    }
    /// <summary>
    /// Heroes hidden at the PVE finish but never ranked or counted.
    /// </summary>
    private List<Hero> _herosNotManaged = new List<Hero>();
    public void AddNotManagedHero(Hero hero)
    {
        if (!_herosNotManaged.Contains(hero))
            _herosNotManaged.Add(hero);
    }
    /// <summary>
    /// Multiplies the PVE finish waits; 2 doubles each one.
    /// </summary>
    private float _timeFactor = 2;
    /// <summary>
    /// 获得指定名次的英雄
    /// 如果指定名次大于英雄总数，返回null
    /// </summary>
    public Hero GetSpecRankHero(int rank)
    {
        // Ranks are 1-based, and out-of-range values return null. Sorting reorders allHeros in
        // place, which GetRankedHeros also returns.
        if (rank < 1 || rank > allHeros.Count) return null;
        allHeros.Sort(SortByRank);
        return allHeros[rank - 1];
    }
    /// <summary>
    /// 获得参数enemys里的第一名名次
    /// 如果enemys没参加比赛，则返回比赛人数（游戏开始时即为全体参赛人数）
    /// </summary>
    /// <param name="enemys"></param>
    /// <returns></returns>
    public int GetFirstEnemyRank(List<Hero> enemys)
    {
        // The caller's list is sorted in place too, and enemys must not be empty. The furthest
        // enemy's position in allHeros gives the rank, or the hero count if it is absent.
        allHeros.Sort(SortByRank);
        enemys.Sort(SortByRank);
        int index = allHeros.IndexOf(enemys[0]);
        if (index == -1) return allHeros.Count;
        return index + 1;
    }
    public int GetHeroRank(Hero hero)
    {
        // Returns the 1-based position by x. A hero not in allHeros counts as last, returning the
        // total count.
        allHeros.Sort(SortByRank);

        int index = allHeros.IndexOf(hero);
        if (index == -1) return allHeros.Count;
        return index + 1;
    }
    /// <summary>
    /// 返回所有玩家,比赛完成的也返回
    /// </summary>
    /// <returns></returns>
    public List<Hero> GetRankedHeros()
    {
        // Returns the shared list itself, sorted furthest first.
        allHeros.Sort(SortByRank);
        return allHeros;
    }
    /// <summary>
    /// Sorts and returns the same list that Heros exposes.
    /// </summary>
    public List<Hero> GetUnfinishedRankedHeros()
    {
        heros.Sort(SortByRank);
        return heros;
    }
    /// <summary>
    /// 获得总名次，包含活动英雄与已经结束的英雄
    /// 改名次在UI视野里面做光效用
    /// </summary>
    /// <returns></returns>
    public int GetTotalRank(Hero hero)
    {
        // PVE normal mode offsets by the level's start rank. Example: startRank 8, 3 heroes still
        // running and a local rank of 2 gives 7.
        if (IsPVE && UserConfig.Instance.IsNormalMode)
        {
            return SparkSingleton<PVELevelConfig>.Instance.startRank - Heros.Count + GetHeroRank(hero);
        }
        else return GetHeroRank(hero);
    }
    /// <summary>
    /// Higher x ranks first and nulls go last. Equal x returns 0, and List.Sort is not stable, so
    /// tied heroes may swap.
    /// </summary>
    private int SortByRank(Hero a, Hero b)
    {
        if (a == null && b == null) return 0;
        if (a != null && b == null) return -1;
        if (a == null && b != null) return 1;

        if (a.cachedTransform.position.x > b.cachedTransform.position.x)
        {
            return -1;
        }
        else if (a.cachedTransform.position.x < b.cachedTransform.position.x)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Removes only from the running list; the hero stays in allHeros for ranking and hiding.
    /// </summary>
    public void removeHero(Hero hero)
    {
        SparkLog.Log("hero removed" + hero + ",time = " + Time.time);
        heros.Remove(hero);
    }
    private void PopPVPResultMenu()
    {
        //防止Show出两个PVP下面部分
        GameEndSettlementMenuLoigc checkResultMenu = SparkSingleton<UIManager>.Instance.getMenu<GameEndSettlementMenuLoigc>();
        // Returns if the settlement menu is already open.
        if (checkResultMenu != null) return;
        BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
        if (battleMenu != null)
        {
            StartCoroutine(DelayBattleMenuFadeOut(battleMenu));
            battleMenu.DisableFinishEffect();
        }
        checkResultMenu = SparkSingleton<UIManager>.Instance.popMenu<GameEndSettlementMenuLoigc>("GameResultMenu", true);
        checkResultMenu.VictoryCoin = battleMenu == null ? null : battleMenu.m_VictoryCoin;
        // A black man with 0 catches gets the losing result, 1 or 2 catches a win, and exactly 3
        // the win with the second flag set.
        if (Player.Instance.IsBlackMan)
        {
            int result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id).catchedHeroCount;
            if (result == 0) checkResultMenu.Init(false, false, -1);
            if (result > 0 && result < 3) checkResultMenu.Init(true, false, -1);
            if (result == 3) checkResultMenu.Init(true, true, -1);
        }
        else
        {
            // The row must exist for the local id. An unfinished runner gets the losing result.
            PVPBattleResult myRank = SparkSingleton<ClientBattleManager>.Instance.HeroBattleResult.FirstOrDefault(r => r.accountInfo.id == UserData.Instance.id);
            bool isFinished = myRank.isFinished;
            if (!isFinished) checkResultMenu.Init(false, false, -1);
            else
            {
                // The result is the zero-based position among finished non-black-man rows ordered
                // by rank; for example, the second-best finisher gets 1.
                List<PVPBattleResult> rank = SparkSingleton<ClientBattleManager>.Instance.HeroBattleResult.Where(r => !r.accountInfo.isBalckMan && r.isFinished).OrderBy(r => r.rank).ToList();
                int result = rank.IndexOf(myRank);
                checkResultMenu.Init(true, false, result);
            }
        }
    }
    /// <summary>
    /// Moves the victory coin widget out of the battle menu first, so it is not faded or closed
    /// with it. Then it waits one frame, fades, waits 2 seconds and closes the menu.
    /// </summary>
    IEnumerator DelayBattleMenuFadeOut(BattleMenuLogic battleMenu)
    {
        battleMenu.m_VictoryCoin.transform.parent = battleMenu.transform.parent;
        yield return null;
        battleMenu.GetComponent<Animator>().Play("UIFadeOut");
        yield return new WaitForSeconds(2);
        SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
    }
}
