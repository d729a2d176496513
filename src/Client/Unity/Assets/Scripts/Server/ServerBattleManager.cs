/*
 * Runs one server-side race instance from level setup to result reporting, and can be reused. init
 * loads and positions a level copy and ties the battle id to a network group. prepare builds
 * battle info for AI entries, fetches remote info for real players and then waits for them to
 * connect. Players join through addPlayer and signal clientReady; once every online player is
 * ready, spawnPlayers instantiates all heroes and clientStartMatch sends start times and releases
 * AI runners in stages. Finishes arrive through onPlayerReachEnd, HeroFinishGame, a countdown or a
 * race timer, and checkMatchFinished ranks everyone, reports over REST and later disconnects
 * players, after which recycleMe resets all shared state.
 */
using LitJson;
using RestSharp;
using Spark;
using SparkLib.Command;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uLink;
using uLobby;
using static UNetWorkMessage;
using URunProto;
using RalbeTia.Models;

public class ServerBattleManager : SparkBehaviour
{
    /// <summary>
    /// Seconds counted from the end of prepare during which waitForPlayerConnect waits for every
    /// expected player before it decides to start, disconnect or recycle.
    /// </summary>
    private const float WAIT_TIME = 40f;
    /// <summary>
    /// RaceType value that switches on escape-mode rules: spawning at per-index positions,
    /// coin-based ranking, the black-man role and staggered runner release.
    /// </summary>
    private const int EscapeRanking = 6;

    /// <summary>
    /// Snapshot of one hero that has not reached the end, built by GetUnFinishedHeroResult for
    /// ranking. player stays at its default for AI rows, so AI rows are matched by matchDate
    /// instead.
    /// </summary>
    public class ServerBattleResult
    {
        public NetworkPlayer player;
        public MatchData matchDate;
        public Hero hero;
        public float distance;
        public int victroyCount;
    }

    /// <summary>
    /// X step between adjacent start slots in non-escape races. Each spawned hero shifts spawnPos
    /// by this amount, so with two AI the first human spawns at start.x - 1.4.
    /// </summary>
    private static float OFFSET_EACH_PLAYER = -0.7f;
    /// <summary>
    /// Seconds between the black-man release at the end of clientStartMatch and the forced finish
    /// in RaceCountDown.
    /// </summary>
    private static int MAX_RACE_TIME = 300;
    /// <summary>
    /// Pool from which giveRandomPet picks a pet config id, each entry equally likely.
    /// </summary>
    static int[] randomPets = { 500, 550, 540, 510 };
    /// <summary>
    /// Empty list assigned as buffs to every AI battle info; all AI entries share this one
    /// instance.
    /// </summary>
    static List<int> zeroIntList = new List<int>(0);

    #region 公开属性

    /// <summary>
    /// Battle index, also used as the network group number and to offset the level vertically by id
    /// * 300.
    /// </summary>
    public int id;
    /// <summary>
    /// Passed back with every OnServerReady RPC sent to the lobby.
    /// </summary>
    public byte LobbyId;

    /// <summary>
    /// Preparation lifecycle: addPlayer accepts players only in Prepared, finishCountdown ends the
    /// race only in Prepared, and recycleMe resets to Free.
    /// </summary>
    public enum State
    {
        Free,
        Preparing,
        Prepared,
        Error,
    }

    public Vector3 LevelPosition
    {
        get
        {
            return level.transform.position;
        }
    }

    /// <summary>
    /// True once prepare has registered any AI entry; entries stay until recycleMe clears them.
    /// </summary>
    public bool isAIInBattle
    {
        get { return AIPlayers.Count > 0; }
    }

    /// <summary>
    /// X distance from StartPoint to endPoint, computed once in init.
    /// </summary>
    public float TotalDistance
    {
        get { return totalDistance; }
    }

    public float EndPointPos
    {
        get { return endPos; }
    }

    public int RaceType { get; set; }

    /// <summary>
    /// SingleOrDefault throws if two online players share the id; with no match the default pair
    /// has a null Value, so null is returned.
    /// </summary>
    public MatchData GetMatchDataByPlayerId(int playerId)
    {
        var kvp = onlinePlayers.SingleOrDefault(s => s.Value.id == playerId);
        return kvp.Value;
    }

    /// <summary>
    /// The wait infos sorted by spawn index in prepare, with AI props and pet choices already
    /// written back.
    /// </summary>
    public AccountWaitInfo[] awis { get; set; }
    #endregion

    #region 字段成员

    private GameObject level;
    /// <summary>
    /// Running spawn cursor: spawnPlayers reloads it from StartPoint and advances it for each
    /// non-escape hero.
    /// </summary>
    private Vector3 spawnPos;

    /// <summary>
    /// Every player who connected, including late joiners flagged dropped and players who left
    /// mid-race; this is the source of the final report. Shares the same MatchData object per
    /// player with onlinePlayers, so flags set through one are seen through the other.
    /// </summary>
    protected Dictionary<NetworkPlayer, MatchData> allPlayers = new Dictionary<NetworkPlayer, MatchData>();
    /// <summary>
    /// Players currently connected who joined before the race started; used for RPC targets, ready
    /// checks and finish counts.
    /// </summary>
    protected Dictionary<NetworkPlayer, MatchData> onlinePlayers = new Dictionary<NetworkPlayer, MatchData>();
    /// <summary>
    /// AI entries keyed by their MatchData; each value stays null until spawnPlayers instantiates
    /// the AI.
    /// </summary>
    protected Dictionary<MatchData, AI> AIPlayers = new Dictionary<MatchData, AI>();

    /// <summary>
    /// Server-side copies created by InstantiatePrefab, keyed by prefabIndex, looked up by
    /// destroyGO and GetNetworkGo. Filled only while AI are in the battle.
    /// </summary>
    private Dictionary<int, GameObject> networkIdGOs = new Dictionary<int, GameObject>();

    /// <summary>
    /// Players already reported by HeroFinishGame; checkMatchFinished skips them, and their count
    /// lowers the fallback finishOrder.
    /// </summary>
    private List<NetworkPlayer> finishedEarlyPlayers = new List<NetworkPlayer>();

    /// <summary>
    /// Spawned HeroInit per human player, filled by spawnPlayers and read by GetHeroByPlayer.
    /// </summary>
    private Dictionary<NetworkPlayer, HeroInit> Player2Hero = new Dictionary<NetworkPlayer, HeroInit>();

    public BattleManager battleManager = new BattleManager();

    /// <summary>
    /// Number of heroes that reached the end; it is the finishOrder handed to the next finisher and
    /// the base rank for unfinished heroes.
    /// </summary>
    private int finishCount;
    /// <summary>
    /// Counter for prefab instance ids. It is pre-incremented, so after startMatch resets it to 0
    /// the first id is 1.
    /// </summary>
    private int prefabIndex;

    /// <summary>
    /// Battle info per user id, filled only for real players by the remote fetch. Its count is the
    /// number of online players ReadyToStart waits for, and a missing id makes addPlayer reject the
    /// connection.
    /// </summary>
    private Dictionary<uint, CurrentBattleInfo> battleInfos = new Dictionary<uint, CurrentBattleInfo>();

    private NetworkView serverNView;

    /// <summary>
    /// Zero-length payload sent when ServerInstantiatePrefab is given no stream.
    /// </summary>
    private BitStream emptyStream = new BitStream(0, false);

    /// <summary>
    /// Level objects implementing IResetBreakObj, collected in init and reset by recycleMe.
    /// </summary>
    List<IResetBreakObj> callback;

    /// <summary>
    /// Retry counter shared by every report in flight; callers set it to 0 before the first
    /// attempt.
    /// </summary>
    int reportRetryTime = 0;

    float totalDistance;
    float endPos;

    /// <summary>
    /// realtimeSinceStartup deadline checked by waitForPlayerConnect.
    /// </summary>
    float waitTimeout;

    #endregion

    #region Unity消息


    /// <summary>
    /// Must run before prepare: it sets the level, endPos, totalDistance and the group used by
    /// every later instantiate and RPC.
    /// </summary>
    public void init(int id, string levelName, NetworkView serverNView)
    {
        this.id = id;
        this.serverNView = serverNView;

        battleManager.id = id;
        battleManager.serverBattleManger = this;

        var asset = Resources.Load<GameObject>("Server/Level/" + levelName);
        level = GameObject.Instantiate(asset) as GameObject;
        level.name = levelName;
        // Stacks battle levels 300 units apart on y, so battle 2 sits at y = 600 and battles do
        // not overlap.
        level.SetPosition(new Vector3(0, id * 300));

        //服务使用一个viewid对外广播，不能使用`networkView.viewID.id`,因为每个client上这个id有不同结果!!!

        base.networkView.AllocateViewID();
        // The group number equals the battle id, so Network.Instantiate calls and AddPlayerToGroup
        // in this class reach only this battle's players.
        networkView.group = (NetworkGroup)this.id;

        Network.SetGroupFlags((NetworkGroup)this.id, NetworkGroupFlags.AlwaysPlayerJoined);
        GameObject endPoint = level.FindChild("endPoint");
        if (endPoint == null)
            SparkLog.LogError("no end point in map!!");
        endPos = endPoint.transform.position.x;
        // Reaching the end point calls onPlayerReachEnd, which drives finish order and result
        // reporting.
        endPoint.GetComponent<EndPointCheck>().onGameFinish = onPlayerReachEnd;
        // Must come after level is instantiated, because GetTotalDistance searches it for both
        // points.
        totalDistance = GetTotalDistance();

        // Collected once; recycleMe resets these objects so the level can host another match.
        callback = new List<IResetBreakObj>(level.GetInterfaces<IResetBreakObj>());

        Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] init levelName={1}", id, levelName));
    }


    /// <summary>
    /// id is the user id. A connection is closed before the match is Prepared or when the id has no
    /// battle info, and after the race has started the player is recorded and disconnected.
    /// </summary>
    public void addPlayer(NetworkPlayer player, uint id)
    {
        if (PrepareState != State.Prepared)
        {
            Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] addPlayer,prepare state error,disconnect {1},id={2},PrepareState={3}", this.id, player.id, id, PrepareState));
            Network.CloseConnection(player, true);
            SparkSingleton<ServerManager>.Instance.UnetDisConnect(player);
            return;
        }

        // The id is missing when the remote fetch did not return it or when disconnectPlayer
        // already removed it.
        if (!battleInfos.ContainsKey(id))
        {
            Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] too late to connect ,game is over,id={1}", this.id, id));
            Network.CloseConnection(player, true);
            SparkSingleton<ServerManager>.Instance.UnetDisConnect(player);
            return;
        }

        var bInfo = battleInfos[id];
        if (raceStarted)
        {
            // Late joiners go into allPlayers flagged dropped so they appear in the final report,
            // but never into onlinePlayers, so they get no RPCs and do not count toward readiness.
            allPlayers.Add(player, new MatchData()
            {
                bInfo = bInfo,
                player = player,
                id = id,
                name = bInfo.Name,
                dropped = true,
            });

            //recycle cache network view
            player.SetLocalData(new URServerInfo(this, null));
            Network.CloseConnection(player, true);
            SparkSingleton<ServerManager>.Instance.UnetDisConnect(player);

            Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] addPlayer,  race is started player {1},{2},allPlayer Count:{3}", this.id, player.id, id, allPlayers.Count));
        }
        else
        {
            var matchData = new MatchData()
            {
                bInfo = bInfo,
                player = player,
                id = id,
                name = bInfo.Name,
            };
            // Both dictionaries hold the same MatchData object, so later changes to finished,
            // finishOrder or dropped are visible in both.
            allPlayers.Add(player, matchData);
            onlinePlayers.Add(player, matchData);

            //recycle cache network view
            player.SetLocalData(new URServerInfo(this, null));

            Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] addPlayer,add player {1},userid={2},allPlayer Count:{3},online Player Count:{4}", this.id, player.id, id, allPlayers.Count, onlinePlayers.Count));

            // startMatch only adds players to the group and locks out late joiners; spawning waits
            // until every client calls clientReady.
            if (ReadyToStart)
            {
                startMatch();
            }
        }
    }

    /// <summary>
    /// Compares the number of fetched real-player infos with the number online; AI never enter
    /// battleInfos, so 3 humans plus 3 AI need only 3 online.
    /// </summary>
    public bool ReadyToStart
    {
        get
        {
            return battleInfos.Count <= onlinePlayers.Count;
        }
    }

    /// <summary>
    /// Coroutine that reports 1 to the lobby on success and 2 on failure; a failure also recycles
    /// this battle.
    /// </summary>
    public IEnumerator prepare(IEnumerable<AccountWaitInfo> all)
    {
        PrepareState = State.Preparing;
        List<AccountWaitInfo> awis = all.ToList();
        // Ascending spawn index, so AI entries are registered and infos processed in spawn order.
        awis.Sort((a, b) => a.SpwanIndex - b.SpwanIndex);
        bool error = false;
        try
        {
            foreach (var _awi in awis)
            {
                if (_awi.isAI)
                {
                    // For RaceType 1 to 5 the AI hero and pet are fixed at level 40; in every mode
                    // the seven props are randomized with maxLevel 2.
                    var bInfo = generateAIInfo(_awi, RaceType > 0 && RaceType <= 5);
                    if (RaceType == 5)
                    {
                        SetRandomProp(bInfo, 2);
                        // RaceType 5 also swaps in a random pet from randomPets.
                        giveRandomPet(bInfo.CurrentPetData);
                    }
                    else
                    {
                        SetRandomProp(bInfo, 2);
                    }
                    // Writes the generated props and pet back into the wait info, so the exported
                    // awis array matches what the AI uses.
                    _awi.battleProps = bInfo.battleProps.ToArray();
                    _awi.petCfg = (ushort)bInfo.CurrentPetData.configId;
                    // The null value is a placeholder that spawnPlayers replaces with the
                    // instantiated AI.
                    AIPlayers.Add(new MatchData()
                    {
                        bInfo = bInfo,
                        player = NetworkPlayer.unassigned,
                        id = _awi.id,
                        name = _awi.name,
                        dropped = false
                    }, null);
                }
                else if (_awi.pvpType != 0)
                {
                    // Real players in a pvp type other than 0 start with no start prop and all
                    // buffs zeroed.
                    _awi.startProp = 0;
                    for (int i = 0; i < _awi.buffs.Length; i++)
                    {
                        _awi.buffs[i] = 0;
                    }
                }
            }

            // Reached only when the loop finished without throwing; this flag gates the remote
            // fetch below.
            error = true;
        }
        catch (Exception ex)
        {
            Log4NetHelper.customError(string.Format("[ServerBattleManager,{0}] prepare Error: {1},{2}", id, ex.StackTrace, ex.Message));
            // Report failure, free this battle and stop before any fetch starts.
            Lobby.RPC("OnServerReady", Lobby.lobby, LobbyId, (byte)2);
            recycleMe();
            yield break;
        }
        if (error)
        {
            // Waits for the remote battle infos of real players only; AI infos were built locally
            // above.
            yield return StartCoroutine(SparkSingleton<URRestServer>.Instance.getCurrentBattleInfos(awis.Where(a => !a.isAI),
            (success, result) =>
            {
                if (success && result != null)
                {
                    try
                    {
                        Log4NetHelper.log(string.Format("[ServerBattleManager,{0}] success get userdata from remote: {1}", id, SparkSingleton<URRestServer>.Instance.APIPath));
                        foreach (var battleInfo in result)
                        {
                            // Single throws if a returned id has no wait info or appears twice,
                            // which the catch below turns into a failure report and recycle.
                            var wi = awis.Single(w => w.id == battleInfo.id);
                            battleInfo.Name = wi.name;
                            battleInfo.isBlackMan = wi.isBalckMan;
                            battleInfo.spwanIndex = wi.SpwanIndex;

                            // Same level override as for AI: level 40 with account-level scaling
                            // turned off.
                            if (RaceType > 0 && RaceType <= 5)
                            {
                                battleInfo.shouldApplyAccLv = false;
                                battleInfo.CurrentHeroData.level = 40;
                                battleInfo.CurrentPetData.level = 40;

                                if (RaceType == 5)
                                {
                                    SetRandomProp(battleInfo, 2);
                                    giveRandomPet(battleInfo.CurrentPetData);
                                    wi.battleProps = battleInfo.battleProps.ToArray();
                                    wi.petCfg = (ushort)battleInfo.CurrentPetData.configId;
                                }
                            }

                            // Refreshes the info's serialized form after the changes above.
                            battleInfo.updateJSON();

                            // Add throws on a duplicate user id, which is handled by the same
                            // catch.
                            battleInfos.Add(wi.id, battleInfo);
                        }

                    }
                    catch (System.Exception ex)
                    {
                        Log4NetHelper.customError(string.Format("[ServerBattleManager,{0}] remote prepare Error: {1},{2}", id, ex.Message, ex.StackTrace));
                        Lobby.RPC("OnServerReady", Lobby.lobby, LobbyId, (byte)2);
                        recycleMe();
                    }
                }
                else
                {
                    // Failure marker; the count check below recomputes PrepareState from
                    // battleInfos.
                    PrepareState = State.Error;
                }
            }));
        }
        this.awis = awis.ToArray();

        int realPlayerCount = awis.Where(a => !a.isAI).Count();
        // Fails when several humans produced fewer than 2 infos or one human produced none; for
        // example 3 humans with 1 info fail, 1 human with 1 info passes, and a batch with no
        // humans passes.
        if ((realPlayerCount > 1 && battleInfos.Count < 2) || (realPlayerCount == 1 && battleInfos.Count == 0))
        {
            Log4NetHelper.customError(string.Format("[ServerBattleManager] server state err:{0},{1}", realPlayerCount, battleInfos.Count));
            PrepareState = State.Error;
        }
        else
        {
            PrepareState = State.Prepared;
        }


        if (PrepareState == State.Prepared)
        {
            Log4NetHelper.log(string.Format("[ServerBattleManager] server ready {0}", id));
            Lobby.RPC("OnServerReady", Lobby.lobby, LobbyId, (byte)1);
        }
        else
        {
            Log4NetHelper.customError(string.Format("[ServerBattleManager] server not ready {0},state={1}", id, PrepareState));
            Lobby.RPC("OnServerReady", Lobby.lobby, LobbyId, (byte)2);
            recycleMe();
            yield break;
        }
        // The deadline starts after preparation, not when prepare was called.
        waitTimeout = Time.realtimeSinceStartup + WAIT_TIME;
        StartCoroutine(waitForPlayerConnect());
    }

    void giveRandomPet(PetData petData)
    {
        // Random.Range with int bounds excludes the upper bound, so every index of randomPets can
        // be chosen.
        petData.configId = randomPets[UnityEngine.Random.Range(0, randomPets.Length)];
    }

    /// <summary>
    /// Builds the local info for an AI from its wait info. isBounty forces hero and pet to level
    /// 40, and battleProps gets seven zero slots that SetRandomProp fills by index.
    /// </summary>
    CurrentBattleInfo generateAIInfo(AccountWaitInfo awi, bool isBounty)
    {
        var info = new CurrentBattleInfo();
        info.CurrentHeroData = new HeroData() { configID = awi.heroCfg, level = isBounty ? 40 : awi.heroLv, star = awi.heroStar };
        info.CurrentPetData = new PetData() { configId = awi.petCfg, level = isBounty ? 40 : awi.petLv, star = awi.petStar };
        info.buffs = zeroIntList;
        info.Name = awi.name;
        info.isBlackMan = awi.isBalckMan;
        info.spwanIndex = awi.SpwanIndex;
        info.battleProps = new List<int>() { 0, 0, 0, 0, 0, 0, 0 };

        return info;
    }

    /// <summary>
    /// Polls once per frame until every expected player is online; past the deadline it recycles
    /// when nobody joined, disconnects a lone human with no AI, and otherwise starts with whoever
    /// is present.
    /// </summary>
    IEnumerator waitForPlayerConnect()
    {
        while (!ReadyToStart)
        {
            if (Time.realtimeSinceStartup > waitTimeout)
            {
                if (onlinePlayers.Count == 0)
                {
                    Log4NetHelper.log(string.Format("[serverbattlemanager,{0}]:no player connnect to server,recycle!", id));
                    recycleMe();
                    yield break;
                }
                else if (onlinePlayers.Count == 1 && AIPlayers.Count == 0)
                {
                    Log4NetHelper.log(string.Format("[serverbattlemanager,{0}]:waitForPlayerConnect,waitTimeout={1},disconnectAllPlayers,count={2}", id, waitTimeout, onlinePlayers.Count));
                    disconnectAllPlayers();
                    yield break;
                }
                else
                {
                    Log4NetHelper.log(string.Format("[serverbattlemanager,{0}]:waitForPlayerConnect,connet player count={1}", id, onlinePlayers.Count));
                    // With 2 of 4 expected players online the race starts with those 2. spawning
                    // and the staged start run here without waiting for clientReady.
                    startMatch();
                    spawnPlayers();
                    StartCoroutine(clientStartMatch());
                    break;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs only once per match because raceStarted stays true until recycleMe; after that
    /// addPlayer treats new connections as late joiners.
    /// </summary>
    public void startMatch()
    {
        if (!raceStarted)
        {
            raceStarted = true;
            finishCount = 0;
            prefabIndex = 0;
            foreach (var kvp in onlinePlayers)
            {
                Network.AddPlayerToGroup(kvp.Key, (NetworkGroup)id);
            }
        }
    }

    /// <summary>
    /// Each of the seven slots gets its base plus Random.Range(0, maxLevel), which excludes
    /// maxLevel; with maxLevel 2, slot 0 becomes 1010 or 1011.
    /// </summary>
    void SetRandomProp(CurrentBattleInfo info, int maxLevel)
    {
        info.battleProps[0] = 1010 + UnityEngine.Random.Range(0, maxLevel);
        info.battleProps[1] = 1020 + UnityEngine.Random.Range(0, maxLevel);
        info.battleProps[2] = 1030 + UnityEngine.Random.Range(0, maxLevel);
        info.battleProps[3] = 1040 + UnityEngine.Random.Range(0, maxLevel);
        info.battleProps[4] = 1050 + UnityEngine.Random.Range(0, maxLevel);
        info.battleProps[5] = 1060 + UnityEngine.Random.Range(0, maxLevel);
        info.battleProps[6] = 1070 + UnityEngine.Random.Range(0, maxLevel);
    }

    /// <summary>
    /// AI are spawned first so they take the first slots along x and humans follow, which matches
    /// the offsets clientStartMatch sends. In escape mode each hero spawns under the BlackManPos
    /// child named by its spawn index.
    /// </summary>
    void spawnPlayers()
    {
        var isEscape = RaceType == EscapeRanking;
        spawnPos = level.FindChild("StartPointBundle/StartPoint").transform.position;
        Transform BlackMannSpawnPos = level.transform.Find("StartPointBundle/BlackManPos");

        var HeroViewStr = "Client/Character/HeroBase";
        var serverHeroStr = "Server/Character/NetworkAIBase";
        var  HeroViewStrForTemplate = "Client/Character/HeroBase";
        var serverHeroStrForTemplate = "Server/Character/NetworkAIBase";

        CurrentBattleInfo info;
        // Iterates a copy of the keys so that AIPlayers[matchData] can be assigned inside the loop
        // without changing the collection being enumerated.
        var aiPlayerArray = AIPlayers.Keys.ToArray();
        // One challenger ratio is shared by every AI in this battle.
        OneBattleRation challenger = PVEBattleRatio.Instance.GetOneRation(OneBattleRation.Challenger, 6);
        for (int i = 0; i < aiPlayerArray.Length; i++)
        {
            var matchData = aiPlayerArray[i];
            info = matchData.bInfo;
            GameObject go;

            if (isEscape)
            {
                var pos = BlackMannSpawnPos.Find(matchData.bInfo.spwanIndex.ToString()).position;
                // AI heroes are owned by the server's own network view owner and instantiated in
                // this battle's group, with the match data as payload.
                go = Network.Instantiate(networkView.owner, HeroViewStrForTemplate, serverHeroStrForTemplate, serverHeroStrForTemplate, pos, Quaternion.identity, (NetworkGroup)id, matchData.toRPC());
            }
            else
            {
                go = Network.Instantiate(networkView.owner, HeroViewStr, serverHeroStr, serverHeroStr, spawnPos, Quaternion.identity, (NetworkGroup)id, matchData.toRPC());
                spawnPos.x += OFFSET_EACH_PLAYER;
            }
            AI ai = go.GetComponent<AI>();
            ai.CanStand = false;
            ai.challenger = challenger;
            ai.AIView = (HeroView)info.CurrentHeroData.configID;
            ai.AIPetView = (PetView)info.CurrentPetData.configId;
            ai.HeroLevel = info.CurrentHeroData.level;
            ai.PetLevel = info.CurrentPetData.level;
            ai.battleManager = battleManager;
            ai.battleManager.addHero(ai, info.isBlackMan);
            // Replaces the null placeholder added in prepare.
            AIPlayers[matchData] = ai;

            if (isEscape)
            {
                if (matchData.bInfo.isBlackMan)
                {
                    ai.cachedGameObject.AddComponent<EscapeBlackMan>();
                }
                else
                {
                    var runner = ai.cachedGameObject.AddComponent<EscapeRunner>();
                    // Escape runners driven by AI skip the prop ids listed in
                    // PVEUtil.testNotUseProp.
                    runner.addItemExceptionalId.AddRange(PVEUtil.testNotUseProp);
                }
            }
            Log4NetHelper.log(string.Format("[ServerBattleManager,{0}] Spawn AI Success netview={1}", id, ai.networkView.viewID.id));
        }

        foreach (var kvp in onlinePlayers)
        {
            GameObject go;

            if (isEscape)
            {
                var pos = BlackMannSpawnPos.Find(kvp.Value.bInfo.spwanIndex.ToString()).position;
                go = Network.Instantiate(kvp.Key, HeroViewStrForTemplate, HeroViewStrForTemplate, HeroViewStrForTemplate, pos, Quaternion.identity, (NetworkGroup)id, kvp.Value.toRPC());
            }
            else
            {
                go = Network.Instantiate(kvp.Key, HeroViewStr, HeroViewStr, HeroViewStr, spawnPos, Quaternion.identity, (NetworkGroup)id, kvp.Value.toRPC());
                spawnPos.x += OFFSET_EACH_PLAYER;
            }

            var init = go.GetComponent<HeroInit>();
            init.SetBattleManager(battleManager);
            // Stores the hero object in the player's local data so disconnectPlayer can remove and
            // destroy it.
            var serverInfo = (URServerInfo)kvp.Key.GetLocalData();
            serverInfo.serverGO = go;
            kvp.Key.SetLocalData(serverInfo);

            // Add throws if the same player is already mapped.
            Player2Hero.Add(kvp.Key, init);

            Log4NetHelper.log(string.Format("[ServerBattleManager,{0}] Spawn Player Success playerID={1},netview={2}", id, kvp.Value.id, init.networkView.viewID.id));
        }
    }

    /// <summary>
    /// raceStarted is set by startMatch; raceFinished forces the next checkMatchFinished to report;
    /// resultReported makes that report happen once.
    /// </summary>
    bool raceStarted;
    public bool raceFinished;
    protected bool resultReported;

    /// <summary>
    /// Called when a hero reaches the end point. Humans are looked up in onlinePlayers and AI by
    /// reference in AIPlayers; AI also lose auto props and prop use, and escape runners are
    /// finished.
    /// </summary>
    public virtual void onPlayerReachEnd(Hero player)
    {
        if (raceFinished) return;
        var owner = player.GetComponent<NetworkView>().owner;
        MatchData matchData;

        if (!(player is AI))
        {
            matchData = onlinePlayers[owner];
        }
        else
        {
            matchData = AIPlayers.Single(kvp => kvp.Value == player).Key;
            player.setPropEffect("FinishEffect");
            var prop = player.GetComponent<AutoGetProp>();
            if (prop != null)
            {
                Destroy(prop);
            }
            var runner = player.GetComponent<EscapeRunner>();
            if (runner != null)
            {
                runner.FinishGame();
            }
            ((AI)player).canUseProp = false;
        }
        Log4NetHelper.log(string.Format("[onPlayerReachEnd]: player reach end,id={0},finish count={1},type={2},isBlackMan={3}", matchData.id, finishCount, RaceType, matchData.bInfo.isBlackMan));
        // Tells all online clients which view finished and its rank, which is the current
        // finishCount.
        networkView.RPC("handleGameResult", onlinePlayers.Keys, finishCount, player.networkView.viewID, matchData.id);

        matchData.finished = true;
        matchData.finishOrder = finishCount;
        // The first finisher starts the 10-second countdown that ends the race for everyone else.
        if (finishCount == 0)
        {
            StartCoroutine(finishCountdown());
        }

        if (RaceType == EscapeRanking)
        {
            // In escape mode a black man reaching the end catches every remaining hero and ends
            // the race at once.
            if (matchData.bInfo.isBlackMan)
            {
                var blackman = player.GetComponent<EscapeBlackMan>();
                var allHeros = battleManager.Heros;
                var runners = new List<Hero>(allHeros);
                runners.Remove(player);
                if (blackman != null)
                {
                    blackman.CatchAllNotCatchedHero(runners);
                }

                matchData.victoryCoin = GetVictoryCoinByHero(player);

                raceFinished = true;
                checkMatchFinished();
            }
            else
            {
                matchData.victoryCoin = GetVictoryCoinByHero(player);
                // The first three runners get a rank bonus; the runner arriving second
                // (finishCount 1) adds EscapeRunner.Rank_Reward[1].
                if (finishCount < 3)
                    matchData.victoryCoin += EscapeRunner.Rank_Reward[finishCount];
            }

        }

        // Incremented after finishOrder is set, so the first finisher has order 0. The second
        // checkMatchFinished after a black-man finish returns early because resultReported is
        // already set.
        finishCount++;
        checkMatchFinished();

        battleManager.removeHero(player);
    }

    /// <summary>
    /// 玩家提前结束胜利
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="rank">-1表示没进终点</param>
    public void HeroFinishGame(Hero hero, int rank)
    {
        // Reports one human's result on its own, before the race ends. rank at or above 0 counts
        // as finished at that order.
        try
        {
            // Once the final report has been sent, early results are ignored.
            if (resultReported)
            {
                return;
            }
            var player = hero.GetComponent<NetworkView>().owner;
            if (!onlinePlayers.ContainsKey(player))
            {
                return;
            }
            // Recorded so checkMatchFinished leaves this player out of the final report.
            finishedEarlyPlayers.Add(player);
            var matchData = onlinePlayers[player];
            matchData.finished = rank >= 0;
            // With 3 online, 2 AI and this as the first early leaver, an unfinished hero gets
            // order 3 + 2 - 1 = 4.
            matchData.finishOrder = matchData.finished ? rank : (onlinePlayers.Count + AIPlayers.Count - finishedEarlyPlayers.Count);
            networkView.RPC("handleGameResult", onlinePlayers.Keys, -1, hero.networkView.viewID, matchData.id);
            matchData.victoryCoin = GetVictoryCoinByHero(hero);

            List<MatchDataRest> datasRest = new List<MatchDataRest>();
            datasRest.Add(new MatchDataRest()
            {
                id = matchData.id,
                dropped = matchData.dropped,
                finished = matchData.finished,
                finishOrder = matchData.finishOrder,
                hero = matchData.bInfo.CurrentHeroData.configID,
                isBlackMan = matchData.bInfo.isBlackMan,
                victoryCoin = matchData.victoryCoin,
            });
            var matchDatasStr = SimpleJson.SerializeObject(datasRest);

            // Only this player is notified and reported; the single-row report reuses the match
            // token and resets the retry counter.
            networkView.RPC("onPVPFinish", player);

            reportRetryTime = 0;
            var targetPlayers = new List<NetworkPlayer>();
            targetPlayers.Add(player);
            ReportPVPResult(RaceType, matchDatasStr, targetPlayers);
        }
        catch (Exception ex)
        {
            Log4NetHelper.customError("[HeroFinishGame] err:" + ex.Message + ex.StackTrace);
        }
    }

    /// <summary>
    /// Broadcasts the countdown start time in ms, then forces the finish after 10 seconds unless
    /// the battle was recycled in the meantime, since recycleMe sets PrepareState to Free.
    /// </summary>
    IEnumerator finishCountdown()
    {
        networkView.RPC<ulong>("finishCountdown", onlinePlayers.Keys, Network.timeInMillis);

        float waitTime = 10f;

        yield return new WaitForSeconds(waitTime);
        if (PrepareState == State.Prepared)
        {
            raceFinished = true;
            checkMatchFinished();
        }
    }
    /// <summary>
    /// Returns null for players without a spawned hero, such as late joiners.
    /// </summary>
    Hero GetHeroByPlayer(NetworkPlayer player)
    {
        try
        {
            if (Player2Hero.ContainsKey(player))
            {
                return Player2Hero[player].hero;
            }
            return null;
        }
        catch
        {
            return null;
        }
    }
    public MatchData GetHeroInfoByPlayer(NetworkPlayer player)
    {
        if (onlinePlayers.ContainsKey(player))
        {
            return onlinePlayers[player];
        }
        return null;
    }
    /// <summary>
    /// Coin total for escape mode: a black man's collected coins, or a runner's coins plus 80 per
    /// KillBlackCount, so 30 coins and 2 kills give 190. Heroes without either component get 0.
    /// </summary>
    int GetVictoryCoinByHero(Hero hero)
    {
        var blackman = hero.GetComponent<EscapeBlackMan>();
        if (blackman != null)
        {
            return blackman.CoinGot;
        }
        var runner = hero.GetComponent<EscapeRunner>();
        if (runner != null)
        {
            return runner.coinGot + runner.KillBlackCount * 80;
        }
        return 0;
    }

    /// <summary>
    /// Counts caught AI runners first, then builds and sends the final report once, either when
    /// forced or when every hero that is not caught has finished.
    /// </summary>
    void checkMatchFinished()
    {
        try
        {

            var catchedCount = 0;
            // Only AI runners are counted as caught; caught humans still count toward the finish
            // total.
            if (RaceType == EscapeRanking)
            {
                foreach (var kvp in AIPlayers)
                {
                    var runner = kvp.Value.GetComponent<EscapeRunner>();
                    if (runner != null && runner.isCatched)
                        catchedCount++;
                }
            }

            if (resultReported)
            {
                return;
            }
            // With 2 online, 3 AI and 1 caught AI, the race ends when finishCount reaches 4.
            if (raceFinished || finishCount >= onlinePlayers.Count + AIPlayers.Count - catchedCount)
            {
                resultReported = true;
                List<MatchDataRest> datasRest = new List<MatchDataRest>();

                // The ranking of unfinished heroes is computed once, before either loop changes
                // finishOrder.
                var unfinishedHeros = GetUnFinishedHeroResult();
                Log4NetHelper.log(string.Format("[ServerBattleManager,{0}] race finished, reporting players={1},RaceType={2}", id, allPlayers.Values.Count, RaceType));
                foreach (var kvp in allPlayers)
                {
                    if (finishedEarlyPlayers.Contains(kvp.Key))
                    {
                        continue;
                    }
                    // In escape mode unfinished humans are paid their current coins.
                    if (RaceType == EscapeRanking && !kvp.Value.finished)
                    {
                        var hero = GetHeroByPlayer(kvp.Key);
                        if (hero == null)
                        {
                            Log4NetHelper.customError(string.Format("[ServerBattleManager] hero not in battlemanager ,userId= {0}",kvp.Value.id));
                        }
                        else
                        {
                            kvp.Value.victoryCoin = GetVictoryCoinByHero(hero);
                        }
                    }

                    if (!kvp.Value.finished)
                    {
                        // Unfinished heroes rank after all finishers by their position in the
                        // list: with 2 finished, the third unfinished hero (index 2) gets order 4.
                        // A human without a spawned hero is not in the list and gets order 3.
                        var index = unfinishedHeros.FindIndex(s => s.player == kvp.Key);
                        if (index >= 0)
                        {
                            kvp.Value.finishOrder = finishCount + index;
                        }
                        else
                        {
                            kvp.Value.finishOrder = 3;
                        }

                    }

                    Log4NetHelper.log(string.Format("[ServerBattleManager]: 结算 id {0},finished={1}, finishorder={2}", kvp.Value.id, kvp.Value.finished, kvp.Value.finishOrder));
                    datasRest.Add(new MatchDataRest()
                    {
                        id = kvp.Value.id,
                        dropped = kvp.Value.dropped,
                        finished = kvp.Value.finished,
                        finishOrder = kvp.Value.finishOrder,
                        hero = kvp.Value.bInfo.CurrentHeroData.configID,
                        isBlackMan = kvp.Value.bInfo.isBlackMan,
                        victoryCoin = kvp.Value.victoryCoin,
                    });
                }

                // AI rows are reported with id 0 and get coins only in escape mode.
                foreach (var kvp in AIPlayers)
                {
                    int victroyCount = 0;
                    if (RaceType == EscapeRanking)
                    {
                        victroyCount = GetVictoryCoinByHero(kvp.Value);
                    }
                    if (!kvp.Key.finished)
                    {
                        var index = unfinishedHeros.FindIndex(s => s.matchDate == kvp.Key);
                        if (index >= 0)
                        {
                            kvp.Key.finishOrder = finishCount + index;
                        }
                    }
                    Debug.LogWarning(string.Format("[ServerBattleManager]: 结算 id {0},finished={1}, finishorder={2}", kvp.Key.id, kvp.Key.finished, kvp.Key.finishOrder));
                    datasRest.Add(new MatchDataRest()
                    {
                        id = 0,
                        dropped = kvp.Key.dropped,
                        finished = kvp.Key.finished,
                        finishOrder = kvp.Key.finishOrder,
                        hero = kvp.Key.bInfo.CurrentHeroData.configID,
                        isBlackMan = kvp.Key.bInfo.isBlackMan,
                        victoryCoin = victroyCount,
                    });
                }

                var matchDatasStr = SimpleJson.SerializeObject(datasRest);

                // Clients get onPVPFinish right away and onPVPResult after the report settles;
                // connections are closed 10 seconds later.
                networkView.RPC("onPVPFinish", onlinePlayers.Keys);
                reportRetryTime = 0;
                ReportPVPResult(RaceType, matchDatasStr, onlinePlayers.Keys);

                StartCoroutine(DisconnectAllPlayers(10));
            }
        }
        catch (Exception ex)
        {
            Log4NetHelper.customError("[checkMatchFinished] err:" + ex.Message + ex.StackTrace);
        }
    }

    /// <summary>
    /// Collects every unfinished hero: humans with a spawned hero use ServerSync.CurrentPos.x, and
    /// AI use their transform's x.
    /// </summary>
    List<ServerBattleResult> GetUnFinishedHeroResult()
    {
        List<ServerBattleResult> _result = new List<ServerBattleResult>();
        foreach (var kvp in allPlayers)
        {
            if (kvp.Value.finished)
                continue;
            var _hero = GetHeroByPlayer(kvp.Key);
            if (_hero == null)
                continue;
            var _r = new ServerBattleResult
            {
                player = kvp.Key,
                matchDate = kvp.Value,
                hero = _hero,
                distance = _hero.GetComponent<ServerSync>().CurrentPos.x,
            };
            if (RaceType == EscapeRanking)
            {
                _r.victroyCount = GetVictoryCoinByHero(_hero);
            }
            _result.Add(_r);
        }
        foreach (var kvp in AIPlayers)
        {
            if (kvp.Key.finished)
                continue;
            var _r = new ServerBattleResult
            {
                matchDate = kvp.Key,
                hero = kvp.Value,
                distance = kvp.Value.cachedTransform.position.x,
            };
            if (RaceType == EscapeRanking)
            {
                _r.victroyCount = GetVictoryCoinByHero(kvp.Value);
            }
            _result.Add(_r);
        }
        if (RaceType == EscapeRanking)
        {
            // Escape mode ranks by coins, highest first.
            _result.Sort((a, b) =>
            {
                return b.victroyCount - a.victroyCount;
            });
        }
        else
        {
            // Other modes rank by x distance, farthest first, so heroes at 120 and 80 come out in
            // that order.
            _result.Sort((a, b) =>
            {
                if (b.distance > a.distance)
                {
                    return 1;
                }
                else if (b.distance < a.distance)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            });
        }
        return _result;
    }

    /// <summary>
    /// Posts the serialized results with the token from reportPVPStart. A failure retries while
    /// reportRetryTime is below 3, giving four attempts in total; after that, and after any
    /// success, the targets still receive onPVPResult.
    /// </summary>
    void ReportPVPResult(int pvpType, string matchDatasStr, IEnumerable<NetworkPlayer> reportTargets)
    {
        StartCoroutine(SparkSingleton<URRestServer>.Instance.reportPVPResult(pvpType, matchDatasStr, reoportToken,
        (success, result) =>
        {
            if (success)
            {
                reportRetryTime = 0;
                Log4NetHelper.log(string.Format("[ServerBattleManager,{0}] reportPVPResult success,RaceType={1}", id, pvpType));
                networkView.RPC("onPVPResult", reportTargets);
            }
            else
            {
                if (reportRetryTime < 3)
                {
                    Log4NetHelper.log(string.Format("[ServerBattleManager] reportPVPResult fail, start retry count={0},RaceType={1}", reportRetryTime, pvpType));
                    retryReportPVPResult(pvpType, matchDatasStr, reportTargets);
                }
                else
                {
                    reportRetryTime = 0;
                    Log4NetHelper.log(string.Format("[ServerBattleManager] reportPVPResult fail, retry failed"));
                    networkView.RPC("onPVPResult", reportTargets);
                }
            }
        }));
    }

    /// <summary>
    /// One token per started match, shared by the resource cost call and every result report;
    /// recycleMe clears it.
    /// </summary>
    string reoportToken;
    /// <summary>
    /// Serializes the online user ids and asks the REST server to charge the match cost under a new
    /// token; the outcome is only logged.
    /// </summary>
    void reportPVPStart(int pvptype, List<int> userIds)
    {
        var userIdsStr = SimpleJson.SerializeObject(userIds);
        reoportToken = System.Guid.NewGuid().ToString();
        StartCoroutine(SparkSingleton<URRestServer>.Instance.costPVPResource(pvptype, userIdsStr, reoportToken,
        (success, result) =>
        {
            if (success)
            {
                Log4NetHelper.log(string.Format("[ServerBattleManager,{0}] costPVPResource success,RaceType={1}", id, pvptype));
            }
            else
            {
                Log4NetHelper.log(string.Format("[ServerBattleManager] costPVPResource fail"));
            }
        }));
    }

    /// <summary>
    /// Counts the attempt before posting again; the counter decides when ReportPVPResult stops
    /// retrying.
    /// </summary>
    void retryReportPVPResult(int pvpType, string matchDatasStr, IEnumerable<NetworkPlayer> reportTargets)
    {
        reportRetryTime++;
        ReportPVPResult(pvpType, matchDatasStr, reportTargets);
    }

    [RPC]
    void onProgress(float progress, NetworkMessageInfo info)
    {
        foreach (var kvp in onlinePlayers)
        {
            if (kvp.Key != info.sender)
            {
                networkView.RPC("onProgress", kvp.Key, onlinePlayers[info.sender].id, progress);
            }
            else if (progress >= 1f)
            {
                Log4NetHelper.log("[RPC onProgress] player load finished,id=" + kvp.Value.id);
            }
        }
    }

    [RPC]
    void clientReady(NetworkMessageInfo info)
    {
        try
        {
            ClientReady(onlinePlayers[info.sender]);
        }
        catch (Exception ex)
        {
            Log4NetHelper.customError("[clientReady] err:" + ex.Message + ex.StackTrace);
        }
    }

    /// <summary>
    /// Duplicate ready calls are ignored, so readiness is checked once per player.
    /// </summary>
    public void ClientReady(MatchData player)
    {
        if (player.isReady)
        {
            return;
        }
        player.isReady = true;
        Log4NetHelper.log(string.Format("[ RPC clientReady]  player is ready id={0}", player.id));
        checkClientReady();
    }

    /// <summary>
    /// Spawning and the start sequence run only when enough players are online and every online
    /// player is ready.
    /// </summary>
    void checkClientReady()
    {
        if (ReadyToStart)
        {
            if (onlinePlayers.Count(p => !p.Value.isReady) == 0)
            {
                spawnPlayers();
                StartCoroutine(clientStartMatch());
            }
        }
    }


    bool clientStarted = false;
    /// <summary>
    /// Runs once per match, guarded by clientStarted. It first sends each human a start time, an x
    /// offset and a run delay, then releases AI runners and later the black man.
    /// </summary>
    IEnumerator clientStartMatch()
    {
        float BlackManDelayTime = 9.5f;
        float DelayTimeAfterLoad = 3f;
        float RunnerDelayTime = 0.5f;
        if (!clientStarted)
        {
            List<int> userId = new List<int>();
            foreach (var kvp in onlinePlayers)
            {
                userId.Add((int)kvp.Value.id);
            }
            reportPVPStart(RaceType, userId);
            clientStarted = true;
            Log4NetHelper.log(string.Format("[clientStartMatch] All players ready, start match battleid ={0}", id));
            // Humans start after the AI slots: with 2 AI the first human gets -1.4 and each next
            // human 0.7 further back, matching the spawn order.
            var offsetFromStartPoint = AIPlayers.Count * OFFSET_EACH_PLAYER;
            int offsetPos = 0;
            foreach (var kvp in onlinePlayers)
            {
                if (RaceType == EscapeRanking)
                {
                    offsetFromStartPoint = 0;
                    // In escape mode the offset is 0, and the delay grows 0.5 s per spawn index
                    // past 3, so index 5 runs after 3 + 1 = 4 s and a black man after 3 + 1.5 +
                    // 9.5 = 14 s.
                    offsetPos = kvp.Value.bInfo.spwanIndex - 3;
                }
                var delayRunTime = RaceType == EscapeRanking && kvp.Value.bInfo.isBlackMan ? DelayTimeAfterLoad + RunnerDelayTime * 3 + BlackManDelayTime : DelayTimeAfterLoad + RunnerDelayTime * offsetPos;
                // The start is sent both as an RPC and as a ServerStartMatchMsg through
                // ServerManager.
                networkView.RPC("startMatch", kvp.Key, NetworkTime.serverTime, offsetFromStartPoint, delayRunTime);

                //send clr msg;
                var msg = new ServerStartMatchMsg()
                {
                    serverTime = NetworkTime.serverTime,
                    offsetFromStartPoint = offsetFromStartPoint,
                    delayRunTime = delayRunTime,
                };
                SparkSingleton<ServerManager>.Instance.SendMsg((int)kvp.Value.id, URunMsgType.StartMatch, msg);
                offsetFromStartPoint += OFFSET_EACH_PLAYER;
            }


            // AI runners wait the same 3 s load delay as humans.
            yield return new WaitForSeconds(DelayTimeAfterLoad);
            int playerPos = 3;
            foreach (var aiPlay in AIPlayers)
            {
                Hero ai = aiPlay.Value;
                if (RaceType == EscapeRanking &&
                    ai.IsBlackMan)
                {
                    continue;
                }
                if (RaceType == EscapeRanking)
                {
                    // playerPos starts at 3. An AI at index 5 waits (5 - 3) * 0.5 = 1 s, sets
                    // playerPos to 5, waits another 0.5 s and then increments playerPos to 6.
                    offsetPos = aiPlay.Key.bInfo.spwanIndex - playerPos;
                    if (offsetPos > 0)
                    {
                        yield return new WaitForSeconds(offsetPos * RunnerDelayTime);
                        playerPos = aiPlay.Key.bInfo.spwanIndex;
                    }
                }
                ai.cachedGameObject.GetComponent<ServerAISync>().StartSync();
                if (RaceType == EscapeRanking)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                ai.startRun();
                ai.cachedGameObject.AddComponent<AutoGetProp>();

                if (RaceType == EscapeRanking)
                {
                    playerPos++;
                }
            }

            // Black men wait a further 9.5 s before they sync and run.
            yield return new WaitForSeconds(BlackManDelayTime);
            foreach (var ai in AIPlayers.Values)
            {
                if (RaceType == EscapeRanking &&
                ai.IsBlackMan)
                {
                    ai.cachedGameObject.GetComponent<ServerAISync>().StartSync();
                    ai.startRun();
                }
            }
            battleManager.addBlackMan();

            // The hard race limit begins only after the staged start has finished.
            Invoke("RaceCountDown", MAX_RACE_TIME);
        }
    }

    /// <summary>
    /// Forces the final report when MAX_RACE_TIME runs out; recycleMe cancels this invoke.
    /// </summary>
    void RaceCountDown()
    {
        raceFinished = true;
        checkMatchFinished();
    }

    /// <summary>
    /// Removes the player's battle info, so the player cannot rejoin and ReadyToStart expects one
    /// player fewer. The player leaves onlinePlayers, and leaves allPlayers only when the race is
    /// already finished; otherwise it stays there flagged dropped so it is reported.
    /// </summary>
    public void disconnectPlayer(NetworkPlayer player)
    {
        Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] player disconnect ,removed from battle {1},raceFinished={2},clientStarted={3}", id, player.id, raceFinished, clientStarted));
        if (allPlayers.ContainsKey(player))
        {
            var preOnlinePlayerId = allPlayers[player].id;
            battleInfos.Remove(preOnlinePlayerId);

            onlinePlayers.Remove(player);
            if (raceFinished)
            {
                allPlayers.Remove(player);
            }
            else
            {
                allPlayers[player].dropped = true;
            }
        }

        // The local data is set in addPlayer; any exception in the block below still recycles the
        // battle when nobody is online.
        var info = (URServerInfo)player.GetLocalData();
        try
        {
            if (info.serverGO != null)
            {
                battleManager.removeHero(info.serverGO.GetComponent<Hero>());
                Network.Destroy(info.serverGO.GetComponent<NetworkView>());
            }
            Network.DestroyPlayerObjects(player);
            Network.RemoveRPCs(player);

            // Before the start, the lower requirement may now let the remaining ready players
            // start; during the race, one fewer online player may complete the finish count.
            if (!clientStarted)
            {
                //race not started yet.
                checkClientReady();
            }
            else if (clientStarted && !raceFinished)
            {
                //race not finished yet
                checkMatchFinished();
            }

            if (onlinePlayers.Count == 0)
            {
                //recycle me
                recycleMe();
            }
        }
        catch (Exception ex)
        {
            if (onlinePlayers.Count == 0)
            {
                //recycle me
                recycleMe();
            }
            Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] disconnet err:{1}{2}", id, ex.Message, ex.StackTrace));
        }
    }

    /// <summary>
    /// Waits the given seconds after the result RPCs before closing every connection.
    /// </summary>
    IEnumerator DisconnectAllPlayers(float time)
    {
        yield return new WaitForSeconds(time);
        disconnectAllPlayers();
    }

    void disconnectAllPlayers()
    {

        // Copies the keys before closing connections, so the loop works on a fixed snapshot.
        var allplayers = onlinePlayers.Keys.ToArray();
        if (allplayers.Length == 0)
        {
            // With nobody online the battle is recycled here; otherwise recycling happens in
            // disconnectPlayer once onlinePlayers is empty.
            recycleMe();
        }
        else
        {
            foreach (var player in allplayers)
            {
                Network.CloseConnection(player, true);
                SparkSingleton<ServerManager>.Instance.UnetDisConnect(player);
            }
        }
    }


    public State PrepareState;

    /// <summary>
    /// Returns this instance to Free so it can be prepared again without init, because id, level
    /// and the group settings are kept. AI network objects are destroyed before AIPlayers is
    /// cleared; finishCount and prefabIndex are reset later by startMatch.
    /// </summary>
    public void recycleMe()
    {
        foreach (var ai in AIPlayers.Values)
        {
            if (ai != null)
            {
                //destroy cached networkview
                ai.DestroyNetworkObject();
            }
        }
        // Stops pending waits, countdowns and report retries, and cancels the race timer.
        StopAllCoroutines();
        CancelInvoke("RaceCountDown");
        AIPlayers.Clear();
        allPlayers.Clear();
        onlinePlayers.Clear();
        networkIdGOs.Clear();
        battleManager.Heros.Clear();
        battleManager.HerosNotRemoved.Clear();
        finishedEarlyPlayers.Clear();
        Player2Hero.Clear();
        SparkSingleton<ServerManager>.Instance.endAMatch(this);
        battleManager.clearAllObj();
        battleInfos.Clear();

        raceFinished = false;
        resultReported = false;
        clientStarted = false;
        raceStarted = false;
        reoportToken = string.Empty;
        PrepareState = State.Free;
        // Removes everything instantiated in this battle's group.
        Network.RemoveInstantiatesInGroup((NetworkGroup)id);
        if (callback != null && callback.Count > 0)
        {
            for (var i = 0; i < callback.Count; i++)
            {
                callback[i].Reset();
            }
        }
        Log4NetHelper.log(string.Format("[ServerBattleManger,{0}] recycle battle manager", id));
    }

    /// <summary>
    /// Spawns a server-owned networked object in this battle's group and registers it with
    /// battleManager so clearAllObj removes it.
    /// </summary>
    public GameObject ServerInstantiateNetworkPrefab(string proxyPrefab, string ownerPrefab, string serverPrefab, Vector3 pos, BitStream ps)
    {
        var go = Network.Instantiate(networkView.owner, proxyPrefab, ownerPrefab, serverPrefab, pos, Quaternion.identity, (NetworkGroup)id, -1, -1, new NetworkViewID(), ps);
        battleManager.addObj(go);
        return go;
    }

    /// <summary>
    /// Sends the InstantiatePrefab request to the server itself, using emptyStream when no payload
    /// is given, and returns prefabIndex as it stands right after this call's increment.
    /// </summary>
    public int ServerInstantiatePrefab(string clientPrefab, Vector3 localPostion, NetworkViewID parentViewId, int holderType, BitStream ps = null)
    {
        uint preGOIndex = 0;
        networkView.RPC("InstantiatePrefab", RPCMode.Server, ps == null ? emptyStream : ps, clientPrefab, string.Empty, localPostion, parentViewId, holderType, preGOIndex, (ulong)(NetworkTime.serverTime * 1000), ++prefabIndex, -1);
        return prefabIndex;
    }

    public void serverDestroyGO(int prefabId)
    {
        // -1 is the id ServerInstantiatePrefab callers use for no object, so it sends nothing.
        if (prefabId != -1)
            networkView.serverCallRPC("destroyGO", RPCMode.Server, prefabId, Network.timeInMillis);
    }

    //Call order: server->proxyClient
    [RPC]
    void InstantiateNetworkPrefab(BitStream ps, string clientPrefab, string serverPrefab, Vector3 pos, uint preGOIndex, NetworkMessageInfo info)
    {
        SparkLog.Log("InstantiateNetworkPrefab RPC called:" + serverPrefab);
        // The new object is owned by the requesting player, created in this battle's group and
        // registered for cleanup.
        var go = Network.Instantiate(info.sender, clientPrefab, clientPrefab, serverPrefab, pos, Quaternion.identity, (NetworkGroup)id, preGOIndex, info.sender.id, networkView.viewID, ps);
        battleManager.addObj(go);
    }

    //Call order: server->proxyClient
    //Call order: server->serverclient

    [RPC]
    void InstantiatePrefab(BitStream ps, string clientPrefab, string serverPrefab, Vector3 localPostion, NetworkViewID parentViewId, int holderType, uint preGOIndex, ulong time, NetworkMessageInfo info)
    {
        SparkLog.Log("InstantiatePrefab RPC called:" + serverPrefab + ",holderType=" + holderType);

        // Relays the request to all other peers under a new prefabIndex, which is also the key the
        // server copy is stored under, so destroyGO with that id finds it.
        networkView.RPC("InstantiatePrefab", RPCMode.Others, ps, clientPrefab, serverPrefab, localPostion, parentViewId, holderType, preGOIndex, (ulong)(NetworkTime.serverTime * 1000), ++prefabIndex, info.sender.id);
        // A server-side copy is made only while AI are present and a server prefab is named.
        if (AIPlayers.Count > 0 && serverPrefab != string.Empty)
        {
            GameObject go = null;
            try
            {
                // holderType 10 places the copy at localPostion in world space; any other value
                // parents it to that holder on the hero identified by parentViewId.
                if (holderType == 10)
                {
                    go = Resources.Load<GameObject>(serverPrefab).Clone(localPostion, Quaternion.identity);
                }
                else
                {
                    go = Resources.Load<GameObject>(serverPrefab).Clone();
                    var holder = this.GetComponentByViewID<Hero>(parentViewId).GetPropHolder(holderType);
                    go.setParent(holder);
                    go.transform.localPosition = localPostion;
                }
                // Add throws if the id is already in use; the catch logs the error and destroys
                // the partial object.
                networkIdGOs.Add(prefabIndex, go);

                var inter = go.GetInterface<INetworkInstantiatedCallback>();
                if (inter != null)
                {
                    inter.OnNetworkInst(ps);
                }
            }
            catch (Exception ex)
            {
                Spark.SparkLog.LogError(holderType + ex.StackTrace);
                Destroy(go);
            }
        }
    }

    [RPC]
    void destroyGO(int prefabId, ulong time)
    {
        Spark.SparkLog.Log("destroyGO called:" + prefabId);
        networkView.serverCallRPC("destroyGO", RPCMode.Others, prefabId, time);
        if (AIPlayers.Count > 0 && networkIdGOs.ContainsKey(prefabId))
        {
            GameObject go = networkIdGOs[prefabId];
            Destroy(go);
        }
    }

    /// <summary>
    /// Returns null for ids with no server copy, which is every id when no AI were present.
    /// </summary>
    public GameObject GetNetworkGo(int prefabId)
    {
        if (networkIdGOs.ContainsKey(prefabId))
        {
            return networkIdGOs[prefabId];
        }
        return null;
    }
    /// <summary>
    /// Start x 10 and end x 510 give 500; both points are searched again in the level.
    /// </summary>
    float GetTotalDistance()
    {
        var endPoint = level.FindChild("endPoint");
        var startPoint = level.FindChild("StartPointBundle/StartPoint");
        return endPoint.transform.position.x - startPoint.transform.position.x;
    }
    #endregion

}
