/*
 * Runs the client side of a networked PVP race over two links: a uLink connection to the race
 * server and a UNET connection to the same host on the next port, which delivers the
 * start-of-match signal. On connection the server's approval data sets up the level and the battle
 * state. Load progress is reported back, and when loading ends the client sends its ready signal
 * over both links and waits for StartMatch, which drives the timed start in startMatch.
 * PVPConnectStatus is shared state across these steps, and startMatch does nothing unless it is
 * ClientReady. Locally spawned prefabs are held under an increasing index until the server echoes
 * a prefab id, and prefabs spawned or destroyed by other players are delayed to line up with the
 * sender's time. At the end, rewards are fetched over REST, user data is updated and the
 * settlement menu is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Spark;
using System.Net;
using System.Linq;
using RestSharp;
using RestSharp.Deserializers;
using RalbeTia.Models;

public class RMDEMO_Client : SparkClient
{

    /// <summary>
    /// Key source for preInstantiatedGOs. It is pre-incremented before each use, so the first key
    /// after a reset is 1. DisConnect sets it back to 0.
    /// </summary>
    private uint preGOIndex = 0;

    /// <summary>
    /// Objects this client spawned that are waiting for the server to echo InstantiatePrefab, keyed
    /// by preGOIndex. Entries leave only through getPreInstantiatedGO or the clear in DisConnect.
    /// </summary>
    private Dictionary<uint, GameObject> preInstantiatedGOs = new Dictionary<uint, GameObject>();

    /// <summary>
    /// Maps this client's own spawned objects to the prefab id the server assigned.
    /// destroyNetworkGO reads it to tell the server which object to remove.
    /// </summary>
    private Dictionary<GameObject, int> networkGOIds = new Dictionary<GameObject, int>();

    /// <summary>
    /// Reverse lookup for objects spawned on behalf of other players, keyed by prefab id. destroyGO
    /// and GetNetworkGo read it.
    /// </summary>
    private Dictionary<int, GameObject> networkIdGOs = new Dictionary<int, GameObject>();

    /// <summary>
    /// Sent instead of a null payload, so the spawn RPCs always receive a BitStream argument.
    /// </summary>
    private uLink.BitStream emptyStream = new uLink.BitStream(0, false);

    public bool IsFirstTime { get; set; }

    /// <summary>
    /// In this class JoinRoom is set in UseResource, ConnectServer on uLink connection, ClientReady
    /// at the end of OnLoadFinish, StartGame in startMatch and Finish in onPVPResult.
    /// </summary>
    public enum ConnectStatus
    {
        None,
        JoinRoom,
        Matched,
        ConnectServer,
        ClientReady,
        StartGame,
        Finish,
    }

    /// <summary>
    /// Replaces the view's destroyer, so a server request to destroy this client's view only logs a
    /// warning and the object stays alive. It then adjusts the global uLink config, which affects
    /// every later connection in the process. ConnectServer and DisConnect dereference _unetClinet,
    /// so Start must have run before either is called.
    /// </summary>
    void Start()
    {
        networkView.instantiator = new uLink.NetworkInstantiator() { 
            creator = uLink.NetworkInstantiator.CreateDefaultCreator(gameObject), 
            destroyer = new uLink.NetworkInstantiator.Destroyer(delegate(uLink.NetworkView target) { 
            Debug.LogWarning("They want destroy RMDEMO_Client!!!");
        }) };

        uLink.Network.config.timeoutDelay = 40f;

        // Handshake is retried up to 10 times, 3 seconds apart, before the connection attempt
        // fails and uLink_OnFailedToConnect runs.
        uLink.Network.config.handshakeRetryDelay = 3f;
        uLink.Network.config.handshakeRetriesMaxCount = 10;
        uLink.Network.config.batchSendAtEndOfFrame = true;
        _unetClinet = cachedGameObject.AddComponent<UNetWorkClient>();
    }

    static RMDEMO_Client _instance;
    /// <summary>
    /// Lazily finds the first RMDEMO_Client in the scene and caches it. If none exists it logs an
    /// error and returns null, and the next access searches again.
    /// </summary>
    public static RMDEMO_Client Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RMDEMO_Client>();
                if (_instance == null)
                {
                    SparkLog.LogError("Error: Instance of RMDEMO_Client is NULL");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Filled from the approval data in uLink_OnConnectedToServer. It is static, so every instance
    /// sees the same value.
    /// </summary>
    public static uLink.NetworkPlayer serverPlayer;
    /// <summary>
    /// Counts lobby connection attempts made by StartPVPRace. It is reset to 0 when enterPVP
    /// succeeds or when the user chooses to retry.
    /// </summary>
    private int pvpConnetLobbyRetryCount = 0;

    /// <summary>
    /// The subscriber receives the ready list and ReportLoadProgress. It must eventually call that
    /// callback with a value of 1 or more, because only that reaches OnLoadFinish and the ready
    /// signal.
    /// </summary>
    public Action<AccountWaitInfo[], Action<float>> onConnectToServer;

    public Action<uint, float> onPlayerProgress;

    /// <summary>
    /// Event names posted through SparkNotificationExtension when onPVPResult handles each race
    /// type.
    /// </summary>
    public static string EVENT_PVP_FINISHED = "onPVPFinished";
    public static string EVENT_PVP_BOUNTY = "onPVPBountyFinished";
    public static string EVENT_PVP_RANK = "onPVPRankFinished";
    public static string EVENT_PVP_BRAWL = "onPVPBrawlFinished";

    public static string EVENT_PVP_BOUNTY_WIN = "onPVPBountyWin";
    public static string EVENT_PVP_RANK_WIN = "onPVPRankWin";
    public static string EVENT_PVP_BLACKMAN = "onPVPBlackMan";


    public Action OnEnterPVPFailed;
    public Action OnDisconnectFromLobby;


    /*******************UNET*********************/
    private UNetWorkClient _unetClinet;

    private void OnUnetConnect()
    {

    }

    private void OnUnetDisconnect()
    {

    }
    /// <summary>
    /// Starts the uLink connection, then opens UNET to the same address one port higher. For
    /// example, server port 7000 gives match port 7001. The UNET callbacks and the StartMatch
    /// handler are attached after Connect is called on that link.
    /// </summary>
    public void ConnectServer(IPEndPoint server, string password, params object[] loginData)
    {
        Connect(server, password, loginData);

        System.Net.IPEndPoint matchServer = new IPEndPoint(server.Address, server.Port + 1);
        _unetClinet.Connect(matchServer);
        _unetClinet.OnConnect = OnUnetConnect;
        _unetClinet.OnDisconnect = OnUnetDisconnect;

        _unetClinet.RegisterCustomHandler(UNetWorkMessage.URunMsgType.StartMatch, OnStartMatch);
    }

    /// <summary>
    /// Reads the start time, offset and delay, and launches startMatch as a coroutine. The UNET
    /// link is then closed; ConnectServer is the only place in this class that opens it.
    /// </summary>
    void OnStartMatch(UnityEngine.Networking.NetworkMessage netMsg)
    {
        UNetWorkMessage.ServerStartMatchMsg msg = netMsg.ReadMessage<UNetWorkMessage.ServerStartMatchMsg>();
        StartCoroutine(startMatch(msg.serverTime, msg.offsetFromStartPoint, msg.delayRunTime));
        _unetClinet.Disconnect();
    }

    /// <summary>
    /// Tears down a match. It unassigns this view's ID, destroys the game object of every uLink
    /// network view, and clears all three prefab maps. It resets the index so the next match's keys
    /// start at 1, then closes both links.
    /// </summary>
    public void DisConnect()
    {
        SparkLog.Log("dis connect called view id = " + networkView.viewID.id);
        networkView.SetUnassignedViewID();


        uLink.NetworkView[] viewLst = uLink.Network.networkViews;

        foreach (uLink.NetworkView view in viewLst)
        {

            SparkLog.Log("destroy:" + view.gameObject.name);
            Destroy(view.gameObject);
        }
        // Makes the following Disconnected callback treat this disconnect as expected, so no error
        // popup is shown.
        disconnExpected = true;

        preInstantiatedGOs.Clear();
        networkGOIds.Clear();
        networkIdGOs.Clear();
        preGOIndex = 0;
        uLink.Network.Disconnect();
        _unetClinet.Disconnect();
    }

    public ConnectStatus PVPConnectStatus = ConnectStatus.None;

    /// <summary>
    /// Reads the approval data in a fixed order: view ID, player, group, level position, total
    /// distance, race type and ready list. A different read order would misread every later field.
    /// The server-assigned view ID and group are then adopted, so RPCs addressed to that view reach
    /// this component.
    /// </summary>
    private void uLink_OnConnectedToServer(uLink.NetworkEndPoint server)
    {
        var info = "connected to server " + ((string)server) + ",player.id=" + uLink.Network.player.id + ",time=" + Time.realtimeSinceStartup;

        SparkLog.Log(info);

        URTCPClient.Instance.SendLog(info);

        PVPConnectStatus = ConnectStatus.ConnectServer;

        uLink.NetworkViewID viewId = uLink.Network.approvalData.Read<uLink.NetworkViewID>();

        uLink.NetworkPlayer thisPlayer = uLink.Network.approvalData.Read<uLink.NetworkPlayer>();

        uLink.NetworkGroup serverGroup = uLink.Network.approvalData.Read<uLink.NetworkGroup>();
        
        levelPos = uLink.Network.approvalData.Read<Vector3>();

        totalDistance = uLink.Network.approvalData.Read<float>();

        raceType = uLink.Network.approvalData.Read<int>();

        AccountWaitInfo[] readys = uLink.Network.approvalData.Read<AccountWaitInfo[]>();

        serverPlayer = thisPlayer;
        uLink.NetworkMessageInfo info2 = new uLink.NetworkMessageInfo(thisPlayer, 0UL, uLink.NetworkFlags.Normal, networkView);

        networkView.SetViewID(viewId, info2);

        networkView.group = serverGroup;

        SparkSingleton<ClientBattleManager>.Instance.InitClientBattle();
        SparkSingleton<ClientBattleManager>.Instance.IsPVE = false;

        // Resets the throttle, so the next match's first progress report is measured from 0.
        lastReportProgress = 0;

        if (onConnectToServer != null)
        {
            onConnectToServer(readys, ReportLoadProgress);
        }
    }

    float lastReportProgress = 0;

    /// <summary>
    /// Throttles progress RPCs. A report is sent only when progress has risen by more than 0.1
    /// since the last sent value, or has reached 1. For example, with last sent 0: 0.05 is skipped,
    /// 0.12 is sent, 0.2 is skipped (a rise of 0.08) and 0.23 is sent. Reaching 1 always sends and
    /// then runs OnLoadFinish.
    /// </summary>
    void ReportLoadProgress(float progress)
    {
        SparkLog.LogWarning("预加载进度:" + progress);

        if (progress - lastReportProgress > 0.1f || progress >= 1)
        {
            SparkNetworkView.clientUnreliableCall(networkView, "onProgress", progress);

            lastReportProgress = progress;
        }

        if (progress >= 1)
        {
            OnLoadFinish();
        }
    }


    GameObject loadLevel;

    public bool disconnExpected = false;

    Vector3 levelPos;

    float totalDistance;

    int raceType;

    /// <summary>
    /// Finishes level setup from the approval values and announces readiness. Without a PVPMap in
    /// the scene it disconnects and offers a return to the main menu, so ClientReady is never
    /// reached. Otherwise it places the level, feeds the distance and start x to the battle
    /// manager, sends clientReady over uLink and ClientReadyReq over UNET, and sets ClientReady
    /// last.
    /// </summary>
    void OnLoadFinish()
    {
        // Stored globally, so code that only sees PVPPrepareMenu, such as finishCountdown, can
        // read the current race type.
        PVPPrepareMenu.selectedPVPType = raceType;
        PVPMap map = FindObjectOfType<PVPMap>();

        if (map == null)
        {
            SparkLog.LogError("OnLoadFinish Error,no Map!");
            URTCPClient.Instance.SendLog("OnLoadFinish Error,no Map!");

            DisConnect();
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "无法加载地图:", returnToMainMenu);

            return;
        }

        loadLevel = map.m_level;

        loadLevel.transform.position = levelPos;

        SparkSingleton<ClientBattleManager>.Instance.LevelDistance = totalDistance;

        // The level must contain this child path. Its x position becomes the battle manager's
        // start reference.
        Transform trans = loadLevel.FindChild("StartPointBundle/StartPoint").transform;

        SparkSingleton<ClientBattleManager>.Instance.MapStartPos = trans.position.x;

        CamStartPatrol camStartPatrol = GameObject.FindObjectOfType<CamStartPatrol>();

        if (camStartPatrol != null)
        {
            camStartPatrol.Start();
        }

        loadLevel.GetComponentInChildren<EndPointCheck>().onGameFinish = SparkSingleton<ClientBattleManager>.Instance.OnColliderEndPointPVP;

        GameObject blackman = loadLevel.FindChild("BlackModeBox");
        if (blackman != null)
        {
            // The black-mode box is shown only in race type 6 and hidden in every other type.
            blackman.SetActive(raceType == 6);
        }
        SparkSingleton<UIManager>.Instance.popMenu("BattlePanel");

        SparkLog.LogWarning("calling clientReady,player set");

        URTCPClient.Instance.SendLog("[OnLoadFinish] calling clientReady");

        SparkNetworkView.clientCallRPC(networkView, "clientReady");

        // Resynchronizes the network clock before the start, because startMatch and the spawn
        // delays compute their waits from network time.
        uLink.Network.ResynchronizeClock(3);

        UNetWorkMessage.ClientReadyMsg msg = new UNetWorkMessage.ClientReadyMsg();
        msg.group = (int)networkView.group;
        msg.playerId = (int)UserData.Instance.UserID;

        _unetClinet.ClientSendMessage(UNetWorkMessage.URunMsgType.ClientReadyReq, msg);

        PVPConnectStatus = ConnectStatus.ClientReady;
    }

    public void OnDisConnectFromLobby()
    {
        if (OnDisconnectFromLobby != null)
        {
            OnDisconnectFromLobby();
        }
    }


    [RPC]
    void playerReady(uint readyId)
    {
        SparkLog.Log(readyId + " is ready");
    }


    /// <summary>
    /// Forwards other players' load progress to onPlayerProgress. Any exception thrown by the
    /// subscriber is caught and dropped, so it never propagates out of the RPC.
    /// </summary>
    [RPC]
    void onProgress(uint playerId, float progess)
    {
        SparkLog.Log(playerId + " load progress :" + progess);
        try
        {
            if (onPlayerProgress != null)
            {
                onPlayerProgress(playerId, progess);
            }

        }
        catch
        {

        }
    }

    private void uLink_OnFailedToConnect(uLink.NetworkConnectionError error)
    {
        failedToConnCo(error);
    }

    /// <summary>
    /// Maps a connection error to a popup. Some errors lead back to the main menu, and others go
    /// through the empty scene first via returnToPVPMenu. Any code not listed falls to default and
    /// shows nothing.
    /// </summary>
    void failedToConnCo(uLink.NetworkConnectionError error)
    {
        switch (error)
        {

            case uLink.NetworkConnectionError.NATTargetConnectionLost:
            case (uLink.NetworkConnectionError)17:
            case uLink.NetworkConnectionError.RSAPublicKeyMismatch:
            case uLink.NetworkConnectionError.ConnectionBanned:
            case (uLink.NetworkConnectionError)81:
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "连接被服务器拒绝了" + error, returnToMainMenu);
                break;

            case (uLink.NetworkConnectionError)70:
            case (uLink.NetworkConnectionError)14:
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "无法连接上赛道", returnToPVPMenu);
                break;

            case uLink.NetworkConnectionError.CreateSocketOrThreadFailure:
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "网络连接失败", returnToPVPMenu);
                break;

            case (uLink.NetworkConnectionError)61:
            case (uLink.NetworkConnectionError)62:
            case (uLink.NetworkConnectionError)63:
            case (uLink.NetworkConnectionError)64:
            case uLink.NetworkConnectionError.InvalidPassword:
            case uLink.NetworkConnectionError.InternalDirectConnectFailed:
            case uLink.NetworkConnectionError.IncorrectParameters:
            case (uLink.NetworkConnectionError)80:
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "遇到了奇葩的错误:" + error, returnToMainMenu);
                break;

            default:

                break;
        }

    }

    public void returnToMainMenu()
    {
        SparkSingleton<UIManager>.Instance.unpopAll();
        URExtensions.LoadMainMenuUI(SparkSingleton<UIManager>.Instance, "MainMenu");
    }

    /// <summary>
    /// Loads the empty client scene, then rebuilds the main-menu UI. Unity's LoadScene completes on
    /// a later frame, so the UI calls run before the scene switch.
    /// </summary>
    void returnToPVPMenu()
    {

        UnityEngine.SceneManagement.SceneManager.LoadScene("Client_Empty");

        returnToMainMenu();
    }

    /// <summary>
    /// On LostConnection, shows a popup. On an unexpected Disconnected, shows a popup only when
    /// there is no local player or no battle result for this user. On an expected Disconnected, it
    /// clears disconnExpected for the next match. In every mode it then unloads preloaded
    /// resources, stops looping sounds and refreshes the user's currencies from REST.
    /// </summary>
    private void uLink_OnDisconnectedFromServer(uLink.NetworkDisconnection mode)
    {
        SparkLog.LogWarning("uLink_OnDisconnectedFromServer,mode=" + mode);

        switch (mode)
        {
            case uLink.NetworkDisconnection.LostConnection:
                lostConnCo();
                break;
            case uLink.NetworkDisconnection.Disconnected:
                if (!disconnExpected)
                {
                    PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id);

                    if (Player.Instance == null || result == null)
                    {
                        URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "你的对手们无法连接至服务器", returnToPVPMenu);
                    }
                }
                else
                {
                    disconnExpected = false;
                }
                break;
        }

        SparkSingleton<PreLoadManager>.Instance.UnLoadRes();
        SparkSingleton<AudioManager>.Instance.StopAllLoopSound();

        //更新玩家物品数量
        StartCoroutine(

         SparkSingleton<URRestClient>.Instance.updateUserData((result) =>
            {
                // Each ticket count is overwritten with the server value only if the user already
                // holds that item, and the matching menu is refreshed only if it is open.
                // SingleOrDefault throws if the item list has two entries with the same id.
                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);

                //更新玩家获胜券数量
                RalbeTia.Models.ItemData itemData = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10030);
                if (itemData != null)
                {
                    itemData.count = result.ticket;

                    SeasonTaskMenuLogic seasonMenu = SparkSingleton<UIManager>.Instance.getMenu<SeasonTaskMenuLogic>();

                    if (seasonMenu != null)
                        seasonMenu.UpdateTickets();
                }

                //更新银杯票数量
                itemData = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10031);
                if (itemData != null)
                {
                    itemData.count = result.pvp_3_ticket;

                    GoldCupSubMenuLogic2 wardMenu = SparkSingleton<UIManager>.Instance.getMenu<GoldCupSubMenuLogic2>();

                    if (wardMenu != null)
                        wardMenu.UpdateTickets();
                }

                //更新金杯票数量
                itemData = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10032);
                if (itemData != null)
                {
                    itemData.count = result.pvp_4_ticket;

                    GoldCupSubMenuLogic2 wardMenu = SparkSingleton<UIManager>.Instance.getMenu<GoldCupSubMenuLogic2>();

                    if (wardMenu != null)
                        wardMenu.UpdateTickets();
                }
            }

         ));
    }

    void lostConnCo()
    {


        URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "与服务器的连接已经断开", returnToMainMenu);
    }

    /// <summary>
    /// Only logs when the new object has a Hero component; nothing is registered here.
    /// </summary>
    private void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {
        Hero hero = info.networkView.GetComponent<Hero>();
        if (hero != null)
        {
            SparkLog.Log("a hero is instantiated.");
        }
    }

    [RPC]
    void onServerReady()
    {
        SparkLog.Log("server ready.");
    }

    /// <summary>
    /// Both branches of the ternary give 10000, so the countdown target is always time plus 10000.
    /// For example, time 50000 starts the countdown toward 60000.
    /// </summary>
    [RPC]
    void finishCountdown(ulong time)
    {
        SparkLog.Log("finishCountdown:" + time);

        BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();

        int delayTime = PVPPrepareMenu.selectedPVPType == 6 ? 10000 : 10000;
        if (battleMenu != null)
        {
            battleMenu.startCountDown(time + (ulong)delayTime);
        }
    }

    /// <summary>
    /// Logs the ids of the waiting players other than this one; nothing else is done with the list.
    /// </summary>
    [RPC]
    void onAddedToWaitingQueue(uLink.NetworkPlayer[] waitingPlayers)
    {
        SparkLog.Log("added to waiting Queue");
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("Current Waiting players:");

        foreach (uLink.NetworkPlayer player in waitingPlayers)
        {
            if (player.id != uLink.Network.player.id)
            {
                sb.Append(player.id + ",");
            }
        }

        SparkLog.Log(sb.ToString());
    }
    /// <summary>
    /// Applies level changes per race type. Race 5 opens the prop menu with Init(6) and deletes
    /// every pickup. Race 6 deletes pickups only for the local black man. The else belongs to the
    /// race-6 test, so every type other than 6, including 5, also loses the black-transformation
    /// trigger.
    /// </summary>
    void SpecailProByRaceType(int raceType, GameObject level)
    {
        if (raceType == 5)
        {
            PropBattleMenu propMenu = SparkSingleton<UIManager>.Instance.popMenu<PropBattleMenu>("PropBattle");

            propMenu.Init(6);

            PickupProp[] pp = level.GetComponentsInChildren<PickupProp>();
            for (int i = 0; i < pp.Length; i++)
            {
                Destroy(pp[i].cachedGameObject);
            }
        }
        if (raceType == 6)
        {
            AccountWaitInfo info = SparkSingleton<ClientBattleManager>.Instance.GetHeroInfoById((int)UserData.Instance.id);

            if (info.isBalckMan)
            {
                PickupProp[] pp = level.GetComponentsInChildren<PickupProp>();
                for (int i = 0; i < pp.Length; i++)
                {
                    Destroy(pp[i].cachedGameObject);
                }
            }
        }
        else
        {
            TrigForBlackTransformation trigTrans = level.GetComponentInChildren<TrigForBlackTransformation>();
            if (trigTrans != null)
            {
                Destroy(trigTrans.cachedGameObject);
            }
        }
    }

    /// <summary>
    /// Runs the timed race start. It is ignored unless the client is ClientReady, so a start signal
    /// that arrives before loading finishes is dropped. After clearing the matching and loading
    /// menus, both paths spend about waitTime seconds before level tweaks, GameStart and, in race
    /// 6, the black-man trigger coroutine.
    /// </summary>
    [RPC]
    IEnumerator startMatch(double startTimeInMillis, float offsetFromStartPoint, float delayRunTime)
    {
        if (PVPConnectStatus != ConnectStatus.ClientReady)
        {
            yield break;
        }
        // waitTime is the start time minus the network time divided by 1000, plus the delay. For
        // example, start 120, network time 115000 and delay 2 give 120 − 115 + 2 = 7 seconds.
        float waitTime = (float)startTimeInMillis - (float)(SparkNetwork.networkTimeInMillis / 1000) + delayRunTime;

        string log = string.Format("Start Match,waitTime={0},offset={1},time={2},delayTime={3},startTimeInMillis={4}",
               waitTime, offsetFromStartPoint, UnityEngine.Time.realtimeSinceStartup, delayRunTime, startTimeInMillis);

        SparkLog.LogWarning(log);
        URTCPClient.Instance.SendLog(log);

        PVPConnectStatus = ConnectStatus.StartGame;

        MatchMenuLogic match = SparkSingleton<UIManager>.Instance.getMenu<MatchMenuLogic>();

        if (match != null)
        {
            match.unpopMe();
        }

        LoadingMenuPVP load = SparkSingleton<UIManager>.Instance.getMenu<LoadingMenuPVP>();

        if (load != null)
        {
            load.RacePrepearFinish();
        }

        SparkSingleton<UIManager>.Instance.unpopMenu<LevelSelectMenu>();
        SparkSingleton<UIManager>.Instance.unpopMenu<TaskMenuLogic2>();

        BlackManMatchingMenu blackMan = SparkSingleton<UIManager>.Instance.getMenu<BlackManMatchingMenu>();

        if (blackMan != null)
        {

            blackMan.unpopMe();
        }

        AccountWaitInfo my = SparkSingleton<ClientBattleManager>.Instance.GetHeroInfoById((int)UserData.Instance.id);

        if (my.isBalckMan)
        {
            SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ShowCenterEnergy(true, waitTime - 1f, 0);
            float PlayTime = 6f;
            // Black-man timing splits waitTime into three waits: waitTime − 6 until the appear
            // effect, 5.8 until sync switches to 0.1, and 0.2 before the view appears. Together
            // they add up to waitTime.
            yield return new WaitForSeconds(waitTime - PlayTime);
            BlackManAppearEffect(true);
            yield return new WaitForSeconds(PlayTime - 0.2f);
            Player.Instance.GetComponent<ClientSync>().ChangeSyncFrequency(0.1f);
            yield return new WaitForSeconds(0.2f);
            Player.Instance.ShowView();

            SparkSingleton<ClientBattleManager>.Instance.AddPVPBlackMan();
        }
        else
        {
            if (raceType == 6)
            {
                SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ShowCenterEnergy(false, waitTime - 1f, my.SpwanIndex);
                // The left-energy time is waitTime + 0.5 × (5 − spawn index) + 5. For example,
                // waitTime 7 and spawn 2 give 7 + 1.5 + 5 = 13.5.
                SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ShowLeftEnergy(waitTime + 0.5f * (5 - my.SpwanIndex) + 6f - 1f);
            }

            // Runners switch sync frequency half a second before the start, then wait the
            // remaining 0.5 seconds, so both paths reach GameStart after waitTime.
            yield return new WaitForSeconds(waitTime - 0.5f);
            if (Player.Instance == null)
            {
                SparkLog.LogWarning("player is null");
                URTCPClient.Instance.SendLog("player is null");
            }
            else
            {
                Player.Instance.GetComponent<ClientSync>().ChangeSyncFrequency(0.1f);
            }

            yield return new WaitForSeconds(0.5f);
        }
        SpecailProByRaceType(raceType, loadLevel);

        GameStart();
        if (raceType == 6)
        {
            StartCoroutine(SetSmallTrigOnBlackMan());
        }
    }

    /// <summary>
    /// Spawns the appear effect at the level's start point and moves it toward BlackManPos/1. It
    /// needs loadLevel, which OnLoadFinish sets. It also starts the broadcast countdown.
    /// </summary>
    private void BlackManAppearEffect(bool isbalckMan)
    {
        GameObject effect = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Character/Effect/appearEffectBlack"));

        effect.transform.position = loadLevel.FindChild("StartPointBundle/StartPoint").transform.position;

        Vector3 pos = loadLevel.FindChild("StartPointBundle/BlackManPos/1").transform.position;

        effect.GetComponent<BlackManSpawnEffect>().Begin(pos, isbalckMan);

        StartCoroutine(CountDownBlackManGameStart());
    }

    /// <summary>
    /// Finds the first battle result whose account is the black man and stops if there is none.
    /// Otherwise it pops four broadcast keys in order at 3, 4, 5 and 6 seconds after the call, each
    /// with that player's name and color.
    /// </summary>
    IEnumerator CountDownBlackManGameStart()
    {
        var blackMan = SparkSingleton<ClientBattleManager>.Instance.HeroBattleResult.FirstOrDefault(h => h.accountInfo.isBalckMan);

        if (blackMan == null)
        {
            yield break;
        }

        Color nameColor = blackMan.nameColor;
        string heroName = blackMan.accountInfo.name;
        yield return new WaitForSeconds(3f);

        BroadcastManager.Instance.PopMessage("1000", heroName, nameColor);
        yield return new WaitForSeconds(1f);

        BroadcastManager.Instance.PopMessage("1001", heroName, nameColor);

        yield return new WaitForSeconds(1f);
        BroadcastManager.Instance.PopMessage("1002", heroName, nameColor);

        yield return new WaitForSeconds(1f);
        BroadcastManager.Instance.PopMessage("1003", heroName, nameColor);

    }
    /// <summary>
    /// Starts one of three battle tracks at random. The local player gets 2 prop slots if unlock
    /// 300 is open or they are the black man, and 1 otherwise. StartRaceTime is recorded here, and
    /// handleGameResult subtracts it to get the finish time.
    /// </summary>
    void GameStart()
    {
        SparkSingleton<AudioManager>.Instance.PlayRandomMusic(AudioManager.MusicType.Battle1, AudioManager.MusicType.Battle2, AudioManager.MusicType.Battle3);

        AccountWaitInfo my = SparkSingleton<ClientBattleManager>.Instance.GetHeroInfoById((int)UserData.Instance.id);

        if (Player.Instance == null)
            Log4NetHelper.customError(" Game Start,But Player.Instance is NULL");


        if (UnlockEventConfig.Instance.IsUnlockNewFunction(300) || my.isBalckMan)
            Player.Instance.InitPropCount(2);
        else
            Player.Instance.InitPropCount(1);

        SparkSingleton<ClientBattleManager>.Instance.StartRaceTime = (float)uLink.Network.time;
        Player.Instance.startRun();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// For a runner, the delay before the black-man effect shrinks as the spawn index grows. It is
    /// 1.5 × (5 − spawn) seconds, so spawn 3 waits 3 seconds, and the black man is added 5.5
    /// seconds after the effect. The black man itself does nothing here.
    /// </summary>
    IEnumerator SetSmallTrigOnBlackMan()
    {
        AccountWaitInfo my = SparkSingleton<ClientBattleManager>.Instance.GetHeroInfoById((int)UserData.Instance.UserID);
        int mySpawn = my.SpwanIndex;
        if (!my.isBalckMan)
        {
            yield return new WaitForSeconds(1.5f * (5 - mySpawn));
            BlackManAppearEffect(false);
            yield return new WaitForSeconds(5.5f);
            SparkSingleton<ClientBattleManager>.Instance.AddPVPBlackMan();
        }
    }


    /// <summary>
    /// Handles one finisher. It marks guide 2120 complete, removes the hero from the battle manager
    /// and records its rank with the elapsed race time. For example, StartRaceTime 100 and network
    /// time 145.5 give 45.5. It then credits the local player or an AI, and announces a rank-0
    /// winner.
    /// </summary>
    [RPC]
    void handleGameResult(int rank, uLink.NetworkViewID finishViewId, uint userId)
    {
        if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished(2120))
        {
            SparkSingleton<GuideManager2>.Instance.ForceMarkGuideComplete(2120);
        }

        Hero finisher = this.GetComponentByViewID<Hero>(finishViewId);

        SparkLog.Log("viewId = " + finishViewId.id + " finish game,rank = " + rank + ",userId=" + userId);

        SparkSingleton<ClientBattleManager>.Instance.removeHero(finisher);

        float totalTime = (float)uLink.Network.time - SparkSingleton<ClientBattleManager>.Instance.StartRaceTime;
        SparkSingleton<ClientBattleManager>.Instance.AddBattleResultOnFinish((int)userId, rank, totalTime);

        // When the black man finishes, every uncaught hero is caught, and the current size of the
        // Heros list is added to the black man's catch count before all heroes are marked caught.
        if (finisher.IsBlackMan)
        {
            finisher.GetComponent<EscapeBlackMan>().CatchAllNotCatchedHero(SparkSingleton<ClientBattleManager>.Instance.Heros);
            var playerId = SparkSingleton<ClientBattleManager>.Instance.GetPlayerId(finisher);
            var catchResult = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById(playerId);
            if (catchResult != null)
            {
                catchResult.catchedHeroCount += (SparkSingleton<ClientBattleManager>.Instance.Heros.Count);
            }

            SparkSingleton<ClientBattleManager>.Instance.SetAllHerosCatchedByBlackMan();

        }
        // Only the local player gets the finish effect, the finish event and the result menu; AI
        // finishers get victory coins instead.
        if (finisher is Player)
        {
            finisher.setPropEffect("FinishEffect");

            SparkNotificationExtension.PostEvent(this, EvtType.OnPlayerFinishGame, "onPlayerFinishGame", rank);

            PopPVPResultMenu();
        }
        else
        {
            SparkSingleton<ClientBattleManager>.Instance.AddVictoryCoinToAI(finisher);
        }

        if (rank == 0)
        {
            string heroName = SparkSingleton<ClientBattleManager>.Instance.GetHeroName(finisher, 10);

            Color dyeColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(finisher);

            BroadcastManager.Instance.PopMessage("1008",
                heroName, dyeColor);

        }

    }

    /// <summary>
    /// Ends the race for the local player: the black man is treated as finishing and a runner as
    /// losing.
    /// </summary>
    [RPC]
    void onPVPFinish()
    {
        bool isBlackMan = Player.Instance.IsBlackMan;
        if (isBlackMan)
        {
            SparkSingleton<ClientBattleManager>.Instance.FinishGamePVP(Player.Instance);
        }
        else
        {
            SparkSingleton<ClientBattleManager>.Instance.LoseGamePVP(Player.Instance);
        }
    }

    /// <summary>
    /// Sets Finish and waits for the logged reward request. The callback parses the first log entry
    /// by rewardPVPType: 0 is a rank result, 1 to 4 are bounty, 5 is brawl and 6 is black man. For
    /// any other type, only the finished event is posted. After the rewards, task status is
    /// reported to four places in sequence.
    /// </summary>
    [RPC]
    IEnumerator onPVPResult()
    {
        SparkLog.LogWarning("onPVPResult");

        PVPConnectStatus = ConnectStatus.Finish;
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getLoggedReward(PVPPrepareMenu.rewardPVPType,
                (result) =>
                {

                    SparkNotificationExtension.PostEvent(this, EVENT_PVP_FINISHED, EVENT_PVP_FINISHED);
                    JsonDeserializer hitDeserializer = new JsonDeserializer();

                    int PvpType = PVPPrepareMenu.rewardPVPType;
                    // In every branch, a parse failure or a missing entry for this user makes
                    // First throw. That leads to the error popup and a disconnect, and the rest of
                    // the callback is skipped.
                    if (PvpType == 0)
                    {
                        MatchDataExtra myResult;
                        RankPVPResult rReward;
                        try
                        {
                            rReward = hitDeserializer.Deserialize<RankPVPResult>(result.logs[0].content);
                            myResult = rReward.matchDatas.First(s => s.id == UserData.Instance.id);
                        }
                        catch
                        {
                            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "结算出了点问题，点击回退到主界面", this.returnToMainMenu);
                            this.DisConnect();
                            return;
                        }

                        StartCoroutine(DelayPopPvPVictoryMenu(rReward, null, PvpType));
                        SparkNotificationExtension.PostEvent(this, EVENT_PVP_RANK, EVENT_PVP_RANK, myResult);

                        if (myResult.finishOrder == 0)
                        {
                            SparkNotificationExtension.PostEvent(this, EVENT_PVP_RANK_WIN, EVENT_PVP_RANK_WIN);
                        }
                        UserData.Instance.rankPlayed++;
                        UserData.Instance.AddPVPCount(PvpType, myResult.finishOrder, myResult.finished);
                        SetPVPReward(myResult, null);
                    }
                    else if (PvpType > 0 && PvpType < 5)
                    {

                        BountyPVPResult bReward;
                        MatchDataExtra myResult;
                        try
                        {
                            bReward = hitDeserializer.Deserialize<BountyPVPResult>(result.logs[0].content);
                            myResult = bReward.matchDatas.First(s => s.id == UserData.Instance.id);
                        }
                        catch
                        {
                            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "结算出了点问题，点击回退到主界面", this.returnToMainMenu);
                            this.DisConnect();
                            return;
                        }
                        StartCoroutine(DelayPopPvPVictoryMenu(null, bReward, PvpType));
                        SparkNotificationExtension.PostEvent(this, EVENT_PVP_BOUNTY, EVENT_PVP_BOUNTY, bReward);
                        if (myResult.finishOrder == 0)
                        {
                            SparkNotificationExtension.PostEvent(this, EVENT_PVP_BOUNTY_WIN, EVENT_PVP_BOUNTY_WIN);

                        }
                        UserData.Instance.goldPlayed++;
                        // Bounty score change: first place +2, second +1, third −1, any other
                        // finishing position 0, not finished −2. For example, finished in order 3
                        // leaves the score unchanged.
                        if (myResult.finished)
                        {
                            if (myResult.finishOrder == 0)
                            {
                                UserData.Instance.bountyScore += 2;
                            }
                            else if (myResult.finishOrder == 1)
                            {
                                UserData.Instance.bountyScore += 1;
                            }
                            else if (myResult.finishOrder == 2)
                            {
                                UserData.Instance.bountyScore -= 1;
                            }
                        }
                        else
                        {
                            UserData.Instance.bountyScore -= 2;
                        }
                        UserData.Instance.AddPVPCount(PvpType, myResult.finishOrder, myResult.finished);
                        SetPVPReward(null, myResult);
                    }
                    else if (PvpType == 5)//大乱斗
                    {
                        BountyPVPResult bReward;
                        MatchDataExtra myResult;
                        try
                        {
                            bReward = hitDeserializer.Deserialize<BountyPVPResult>(result.logs[0].content);
                            myResult = bReward.matchDatas.First(s => s.id == UserData.Instance.id);
                        }
                        catch
                        {
                            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "结算出了点问题，点击回退到主界面", this.returnToMainMenu);
                            this.DisConnect();
                            return;
                        }

                        SparkNotificationExtension.PostEvent(this, EVENT_PVP_BRAWL, EVENT_PVP_BRAWL, myResult.finishOrder);
                        StartCoroutine(DelayPopPvPVictoryMenu(null, bReward, PvpType));
                        UserData.Instance.brawlPlayed++;
                        UserData.Instance.AddPVPCount(PvpType, myResult.finishOrder, myResult.finished);
                        SetPVPReward(null, myResult);
                    }
                    else if (PvpType == 6)
                    {
                        BountyPVPResult bReward;
                        MatchDataExtra myResult;
                        try
                        {
                            bReward = hitDeserializer.Deserialize<BountyPVPResult>(result.logs[0].content);
                            myResult = bReward.matchDatas.First(s => s.id == UserData.Instance.id);

                        }
                        catch
                        {
                            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "结算出了点问题，点击回退到主界面", this.returnToMainMenu);
                            this.DisConnect();
                            return;
                        }
                        SparkSingleton<ClientBattleManager>.Instance.AddVictoryCoinOnPvpResult(bReward);

                        SparkNotificationExtension.PostEvent(this, EVENT_PVP_BLACKMAN, EVENT_PVP_BLACKMAN, bReward);
                        StartCoroutine(DelayPopBlackManFinishMenu(bReward));

                        // Only the energy reward is applied to user data directly here; the rest
                        // goes through SetPVPReward.
                        BagItem energy = myResult.Rewards.FirstOrDefault(d => d.id == 10005);
                        if (energy != null)
                            UserData.Instance.energy += energy.quantity;
                        UserData.Instance.AddPVPCount(PvpType, myResult.finishOrder, myResult.finished);
                        SetPVPReward(null, myResult);
                    }
                }));

        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.reportTaskStatus());
        SparkSingleton<BlackTaskManager>.Instance.ReportTask();
        SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
        SparkSingleton<ActiveTaskManager>.Instance.ReportTaskStatus();
    }


    /// <summary>
    /// Applies one match's rewards to user data. A rank result also sets pvpPoint. A bounty-style
    /// result adds the quantities of reward ids 10000 and 10001 to gold and diamond. Passing both
    /// applies both, and passing neither only refreshes the upper bar if it exists.
    /// </summary>
    public void SetPVPReward(MatchDataExtra rReward, MatchDataExtra bReward)
    {
        List<BagItem> rewards = new List<BagItem>();

        if (rReward != null)
        {
            rewards = rReward.Rewards;
            UserData.Instance.processSpecialItems(rReward.Rewards);
            UserData.Instance.pvpPoint = rReward.point;
        }

        if (bReward != null)
        {
            rewards = bReward.Rewards;

            UserData.Instance.processSpecialItems(bReward.Rewards);
            BagItem bItem = bReward.Rewards.FirstOrDefault((s) => s.id == 10000);
            if (bItem != null)
            {
                UserData.Instance.gold += bItem.quantity;
            }
            BagItem DiaBagItem = bReward.Rewards.FirstOrDefault((s) => s.id == 10001);
            if (DiaBagItem != null)
            {
                UserData.Instance.diamond += DiaBagItem.quantity;
            }
        }

        if (UpperBarLogic.Instance != null)
        {
            UpperBarLogic.Instance.updateValues();
        }
    }

    /// <summary>
    /// Waits 1.5 seconds only when the battle manager's effect has not finished. It then removes
    /// the battle menu, makes sure the settlement menu exists, and passes it the rank or bounty
    /// result with the type.
    /// </summary>
    IEnumerator DelayPopPvPVictoryMenu(RankPVPResult rReward, BountyPVPResult bReward, int Type)
    {
        if (!SparkSingleton<ClientBattleManager>.Instance.isPlayEffectFinshed)
        {
            yield return new WaitForSeconds(1.5f);
        }

        SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
        PopPVPResultMenu();

        GameEndSettlementMenuLoigc menu = SparkSingleton<UIManager>.Instance.getMenu<GameEndSettlementMenuLoigc>();

        menu.PVP_ModeResult(rReward, bReward, Type);
    }

    /// <summary>
    /// Reads the local player's coins, taking EscapeRunner over EscapeBlackMan when both are
    /// present, and the reward with id 10006. It then waits one frame before showing the settlement
    /// menu as type 6.
    /// </summary>
    IEnumerator DelayPopBlackManFinishMenu(BountyPVPResult bReward)
    {
        int currentCoin = 0;
        int finishCoin = 0;



        Player player = Player.Instance;
        if (player != null)
        {
            EscapeBlackMan man = player.GetComponent<EscapeBlackMan>();
            if (man != null)
            {
                currentCoin = man.CoinGot;
            }

            EscapeRunner runner = player.GetComponent<EscapeRunner>();
            if (runner != null)
            {
                currentCoin = runner.coinGot;
            }
        }

        MatchDataExtra data = bReward.matchDatas.SingleOrDefault(s => s.id == (int)UserData.Instance.id);

        if (data != null)
        {
            BagItem item = data.Rewards.SingleOrDefault(s => s.id == 10006);

            if (item != null)
            {
                finishCoin = item.quantity;
            }
        }



        yield return null;

        PopPVPResultMenu();

        GameEndSettlementMenuLoigc menu = SparkSingleton<UIManager>.Instance.getMenu<GameEndSettlementMenuLoigc>();

        menu.PVP_ModeResult(null, bReward, 6);
    }
    /// <summary>
    /// Moves the victory-coin object up to the menu's parent before fading, so it is not faded or
    /// removed with the battle menu. It unpops the menu 2 seconds after the fade starts.
    /// </summary>
    IEnumerator DelayBattleMenuFadeOut(BattleMenuLogic battleMenu)
    {
        battleMenu.m_VictoryCoin.transform.parent = battleMenu.transform.parent;
        yield return null;
        battleMenu.GetComponent<Animator>().Play("UIFadeOut");

        yield return new WaitForSeconds(2.0f);
        SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
    }

    /// <summary>
    /// Does nothing until this view has a server-assigned ID. Otherwise it stores the object under
    /// the next index and asks the server to spawn it, sending that index so the echo can find the
    /// object again.
    /// </summary>
    public void networkPreInstantiate(GameObject preGO,
        string clientPrefab,
        string serverPrefab,
        uLink.BitStream ps = null)
    {
        if (networkView.viewID != uLink.NetworkViewID.unassigned)
        {
            preInstantiatedGOs.Add(++preGOIndex, preGO);

            SparkNetworkView.clientCallRPC(networkView, "InstantiateNetworkPrefab",
                ps == null ? emptyStream : ps, clientPrefab,
                serverPrefab, preGO.transform.position, preGOIndex);
        }
    }


    /// <summary>
    /// Clones the prefab at a world position or, when a parent is given, under that parent at a
    /// local position. In PVP it also stores the object as pending and sends the spawn with server
    /// time in milliseconds. For example, 12.345 seconds becomes 12345. The object is returned in
    /// both modes.
    /// </summary>
    public GameObject prefabInstantiate(
        string clientPrefab,
        string serverPrefab,
        Vector3 localPostion,
        uLink.NetworkViewID parentViewId,
        Transform parentTrans,
        int holderType,
        uLink.BitStream ps = null)
    {
        GameObject go;

        if (parentTrans == null)
        {
            go = SparkExtensions.Clone(Resources.Load<GameObject>(clientPrefab), localPostion, Quaternion.identity);
        }
        else
        {
            go = SparkExtensions.Clone((GameObject)Resources.Load<GameObject>(clientPrefab));
            go.setParent(parentTrans);
            go.transform.localPosition = localPostion;
        }

        if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            preInstantiatedGOs.Add(++preGOIndex, go);

            SparkNetworkView.clientCallRPC(networkView, "InstantiatePrefab",
                ps == null ? emptyStream : ps, clientPrefab,
                serverPrefab, localPostion, parentViewId, holderType, preGOIndex, (ulong)(uLink.NetworkTime.serverTime * 1000));
            //客户端发  预制体路径 、位置、身体类型 到服务器 
        }
        return go;
    }


    /// <summary>
    /// Handles the server's spawn echo. For the sender it pairs the pending object with the
    /// server's prefab id. For others it creates the object locally, delayed so it appears
    /// clientDelayTime after the sender's timestamp.
    /// </summary>
    [RPC]
    IEnumerator InstantiatePrefab(uLink.BitStream ps,
        string clientPrefab,
        string serverPrefab,
        Vector3 localPostion,
        uLink.NetworkViewID parentViewId,
        int holderType,
        uint preGOIndex, ulong time, int prefabID, int senderId)
    {
        int senderPlayerId = senderId;

        uLink.NetworkPlayer player = uLink.Network.player;

        if (senderPlayerId == player.id)
        {
            // The dictionary indexer inside getPreInstantiatedGO throws if the index is not
            // pending, and Add throws if the object is already mapped.
            GameObject go = getPreInstantiatedGO(preGOIndex);

            networkGOIds.Add(go, prefabID);

        }
        else
        {

            // Converts the remaining delay from milliseconds to seconds. For example, time 10000,
            // clientDelayTime 100 and server time 10050 ms give (10000 + 100 − 10050) / 1000 =
            // 0.05 seconds. A zero or negative wait spawns immediately.
            float waitTime = ((float)time + SmoothPositionSync.clientDelayTime - (float)uLink.NetworkTime.serverTime * 1000) / 1000;

            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }

            GameObject go = null;

            try
            {
                // holderType 10 places the object at a world position; any other value parents it
                // to that holder slot on the hero owning parentViewId.
                if (holderType == 10)
                {
                    go = SparkExtensions.Clone(Resources.Load<GameObject>(clientPrefab), localPostion, Quaternion.identity);
                }
                else
                {
                    go = SparkExtensions.Clone((GameObject)Resources.Load<GameObject>(clientPrefab));

                    Transform parentTrans = null;

                    parentTrans = (this.GetComponentByViewID<Hero>(parentViewId)).GetPropHolder(holderType);

                    SparkLog.Log("InstantiatePrefab," + prefabID + "," + clientPrefab);

                    go.setParent(parentTrans);
                    go.transform.localPosition = localPostion;
                }

                // The id is registered before the callback runs. If anything in the block throws,
                // the error is logged and the object destroyed.
                networkIdGOs.Add(prefabID, go);

                INetworkInstantiatedCallback callback = go.GetInterface<INetworkInstantiatedCallback>();
                if (callback != null)
                {
                    callback.OnNetworkInst(ps);
                }
            }
            catch (Exception ex)
            {
                SparkLog.LogError(holderType + "," + clientPrefab + ex.Message + ex.StackTrace);
                Destroy(go);
            }
        }

    }

    /// <summary>
    /// Destroys locally at once. The server is told only in PVP and only when the server's id for
    /// this object is already known. An object whose echo has not arrived is destroyed without
    /// notice.
    /// </summary>
    public void destroyNetworkGO(GameObject go)
    {
        if (go != null)
        {
            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            {
                if (networkGOIds.ContainsKey(go))
                {
                    int prefabId = networkGOIds[go];

                    SparkNetworkView.clientCallRPC(networkView, "destroyGO", prefabId, uLink.Network.timeInMillis);

                }
            }
            Destroy(go);
        }
    }


    /// <summary>
    /// Mirrors the spawn delay. The other player's copy is destroyed clientDelayTime after the
    /// sender's timestamp, and an unknown id is ignored. The map entry remains until DisConnect
    /// clears the maps.
    /// </summary>
    [RPC]
    IEnumerator destroyGO(int prefabId, ulong time)
    {
        if (networkIdGOs.ContainsKey(prefabId))
        {
            GameObject go = networkIdGOs[prefabId];

            float waitTime = ((float)time + SmoothPositionSync.clientDelayTime - (float)uLink.Network.timeInMillis) / 1000;

            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }
            Destroy(go);
        }
    }

    /// <summary>
    /// Returns null for an id that was never registered.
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
    /// Returns −1 for an object without a server id, which includes objects still waiting for their
    /// echo.
    /// </summary>
    public int GetNetworkId(GameObject go)
    {
        if (networkGOIds.ContainsKey(go))
        {
            return networkGOIds[go];
        }
        return -1;
    }


    /// <summary>
    /// One-shot retrieval: the entry is removed, so a second call with the same index throws.
    /// </summary>
    public GameObject getPreInstantiatedGO(uint index)
    {
        GameObject ret = preInstantiatedGOs[index];
        preInstantiatedGOs.Remove(index);
        return ret;
    }
    #region PVP

    /// <summary>
    /// Result of the retry prompt. Confirming resets the count and tries again; cancelling
    /// disconnects the lobby and returns to the main menu.
    /// </summary>
    void RetryPVPRace(bool retry)
    {
        if (retry)
        {
            pvpConnetLobbyRetryCount = 0;
            StartPVPRace();
        }
        else
        {
            CancelPVPRace();
            returnToMainMenu();
        }
    }

    /// <summary>
    /// After three failed attempts it stops and asks the user, and the count is not reset until
    /// they choose. Otherwise it counts the attempt and connects to the lobby, which calls
    /// onConnectedToLobby on success.
    /// </summary>
    public void StartPVPRace()
    {
        if (pvpConnetLobbyRetryCount >= 3)
        {
            SparkLog.LogError("retry too many times and still failed:" + pvpConnetLobbyRetryCount);

            URExtensions.PopChooseMenu(SparkSingleton<UIManager>.Instance, "赛道很拥挤。点击取消返回主菜单，确认进行重试",
                    this.RetryPVPRace);

            return;
        }

        ++pvpConnetLobbyRetryCount;

        LobbyClientListener listener = GetComponent<LobbyClientListener>();

        listener.onLobbyConnected = onConnectedToLobby;

        StartCoroutine(listener.startConnect());
    }

    public void CancelPVPRace()
    {
        LobbyClientListener listener = GetComponent<LobbyClientListener>();

        listener.DisconnectLobby();
    }

    public void onConnectedToLobby()
    {
        StartCoroutine(UseResource());
    }

    /// <summary>
    /// Asks the REST service to enter PVP for the selected type. On success it copies stamina, gold
    /// and diamond into user data, resets the retry count, joins the room and sets JoinRoom. On
    /// failure it leaves the lobby and shows the server's message.
    /// </summary>
    IEnumerator UseResource()
    {
        int type = PVPPrepareMenu.selectedPVPType;

        LobbyClientListener lobby = GetComponent<LobbyClientListener>();

        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.enterPVP(type,
            (result) =>
            {

                if (result.Success)
                {
                    var me = UserData.Instance;
                    me.hp = result.Stamia;
                    me.gold = result.Gold;
                    me.diamond = result.Diamond;
                    pvpConnetLobbyRetryCount = 0;
                    lobby.JoinRoom(type, IsFirstTime);
                    PVPConnectStatus = ConnectStatus.JoinRoom;
                }
                else
                {
                    CancelPVPRace();

                    URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message, returnToMainMenu);
                }
            }));
    }

    /// <summary>
    /// Clears every open menu and shows the match menu.
    /// </summary>
    void MatchRoomJoined()
    {
        SparkSingleton<UIManager>.Instance.unpopAll();
        SparkSingleton<UIManager>.Instance.popMenu("MatchMenu");
    }


    public void ReadyToGo()
    {

    }

    #endregion



    /// <summary>
    /// Returns at once if the settlement menu already exists, so the several callers build it only
    /// once. Otherwise it fades the battle menu and hands its victory coin to the settlement menu,
    /// which is initialised from the local player's outcome.
    /// </summary>
    private void PopPVPResultMenu()
    {

        GameEndSettlementMenuLoigc result = SparkSingleton<UIManager>.Instance.getMenu<GameEndSettlementMenuLoigc>();
        if (result != null)
            return;
        BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();

        if (battleMenu != null)
        {
            StartCoroutine(DelayBattleMenuFadeOut(battleMenu));
        }

        result = SparkSingleton<UIManager>.Instance.popMenu<GameEndSettlementMenuLoigc>("GameResultMenu");
        result.VictoryCoin = battleMenu == null ? null : battleMenu.m_VictoryCoin;

        if (Player.Instance.IsBlackMan)
        {

            // Black-man result: 0 catches gives (false, false), 1 or 2 gives (true, false) and
            // exactly 3 gives (true, true). Any other count leaves the menu uninitialised.
            int catchCount = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id).catchedHeroCount;

            if (catchCount == 0)
            {
                result.Init(false, false, -1);
            }

            if (catchCount > 0 && catchCount < 3)
            {
                result.Init(true, false, -1);
            }

            if (catchCount == 3)
            {
                result.Init(true, true, -1);
            }
        }
        else
        {
            PVPBattleResult finishPlayInfo = SparkSingleton<ClientBattleManager>.Instance.HeroBattleResult.FirstOrDefault(r => r.accountInfo.id == UserData.Instance.id);

            bool isFinish = finishPlayInfo.isFinished;



            if (!isFinish)
            {
                result.Init(false, false, -1);
            }
            else
            {
                // A runner's rank is their index among the finished runners (the black man
                // excluded) sorted by rank. For example, finished ranks 0, 2 and 5 with this
                // player at 2 give index 1.
                List<PVPBattleResult> rankResults = SparkSingleton<ClientBattleManager>.Instance.HeroBattleResult
             .Where((r) => { return !r.accountInfo.isBalckMan && r.isFinished; })
             .OrderBy(r => r.rank).ToList();

                int myRank = rankResults.IndexOf(finishPlayInfo);
                result.Init(true, false, myRank);
            }
        }
    }
}
