/*
 * Drives the client side of the lobby. It connects to a lobby host, logs in through
 * AccountManager, sends the join-room and vote RPCs, and forwards the server's RPCs and connection
 * events to a single ILobbyClientListener. The usual chain runs like this: ConnectToLobby, then
 * uLobby_OnConnected calls doLogin. A successful login raises OnAccountLoggedIn, which calls the
 * listener's OnConnectedToLobby. After that, joinRoom sends the player's loadout and room updates
 * arrive through OnRoomPlayerChange and StartMatch. A login that fails with InvalidPassword
 * registers an account, and the registered handler logs in again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using uLobbyClient;
using uLobby;
using RalbeTia.Models;
using System.Collections;
using System.Net.Sockets;
using System.Net;

public class LobbyClient : SparkSingleton<LobbyClient> 
{
    /// <summary>
    /// Can be an IP literal or a host name. ConnectToLobby resolves a host name through DNS.
    /// </summary>
    public string lobbyHost = "127.0.0.1";
    public int lobbyPort = 45000;

    public string passport;
    public string password;

    /// <summary>
    /// Every callback checks this for null first, so lobby events are quietly dropped until a
    /// listener is assigned.
    /// </summary>
    public ILobbyClientListener listener;

    /// <summary>
    /// Must run before any connection attempt, or the AccountManager events that continue the login
    /// chain have no handlers.
    /// </summary>
    void Start()
    {
        Lobby.AddListener(this);
        AccountManager.OnAccountLoggedIn += AccountManager_OnAccountLoggedIn;
        AccountManager.OnAccountLoggedOut += AccountManager_OnAccountLoggedOut;
        AccountManager.OnLogInFailed += AccountManager_OnLogInFailed;
        AccountManager.OnAccountRegistered += AccountManager_OnAccountRegistered;
        AccountManager.OnRegisterFailed += AccountManager_OnRegisterFailed;
    }

    /// <summary>
    /// Drops any current connection first, then waits one frame at a time until the status reads
    /// Disconnected. Only then does it open the new client connection, so two sessions never
    /// overlap.
    /// </summary>
    public IEnumerator ConnectToLobby()
    {
        DisconnectLobby();
        while (Lobby.connectionStatus != LobbyConnectionStatus.Disconnected)
            yield return null;

        IPAddress addr;
        if (!IPAddress.TryParse(lobbyHost, out addr))
        {
            // Blocks during the DNS lookup and takes the first address returned. An empty address
            // list makes the indexing throw.
            var hostEntry = Dns.GetHostEntry(lobbyHost);
            addr = hostEntry.AddressList[0];
        }
        // Sets the socket type on uLink's global config. This code never sets it back for a later
        // IPv4 connection.
        if (addr.AddressFamily == AddressFamily.InterNetworkV6)
            uLink.Network.config.socketType = typeof(UDPIPV6Socket);
        var endPoint = new uLink.NetworkEndPoint(addr, lobbyPort);
        Lobby.ConnectAsClient(endPoint);
    }

    public void DisconnectLobby()
    {
        Lobby.Disconnect(200);
    }

    [RPC]
    void clientInfo(string msg)
    {
        Spark.SparkLog.Log(msg);
    }

    [RPC]
    void allPlayerJoinRoom()
    {
        if (listener != null)
            listener.OnAllPlayerJoinRoom();
    }

    void stopCountDown()
    {
        Spark.SparkLog.Log("Stop countdown");
        if (listener != null)
            listener.OnStopCountDown();
    }

    [RPC]
    void StartMatch(string host, int port, string levelName)
    {
        Spark.SparkLog.Log("StartMatch: " + host + ":" + port + "|" + levelName);
        if (listener != null)
            listener.OnStartMatch(host, port, levelName, (uint)UserData.Instance.id);
    }

    [RPC]
    void OnServerPrepareError(byte reason)
    {
        // On confirm, closes the popup and returns to the menu that matches the selected PVP type:
        // 0 opens SeasonTaskMenu, 5 FightingMenu, 6 UltimateGame, and any other value
        // GoldCupSubMenu. The reason byte is not used.
        URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "赛道人满为患啦，稍后再来吧", () =>
        {
            SparkSingleton<UIManager>.Instance.unpopMenu();

            switch (PVPPrepareMenu.selectedPVPType)
            {
	            case 0:
	                StartCoroutine(SparkSingleton<UIManager>.Instance.LoadUIMenu("SeasonTaskMenu", "MainMenu", false));
	                break;
                case 5:
                    StartCoroutine(SparkSingleton<UIManager>.Instance.LoadUIMenu("FightingMenu", "MainMenu", false));
                    break;
                case 6:
                    StartCoroutine(SparkSingleton<UIManager>.Instance.LoadUIMenu("UltimateGame", "MainMenu", false));
                    break;
                default:
                    StartCoroutine(SparkSingleton<UIManager>.Instance.LoadUIMenu("GoldCupSubMenu", "MainMenu", false));
                    break;
            }
        });
        // Runs right away, not when the popup is confirmed.
        DisconnectLobby();
    }

    void doLogin()
    {
        // The login name joins the user id and the REST token with a pipe, so id 42 and token
        // "abc" give "42|abc". The password is fixed.
        AccountManager.LogIn(UserData.Instance.id + "|" + URRestRequest.token, "LOBBY_PASSWORD_PLACEHOLDER");
    }

    /// <summary>
    /// Packs the player's current loadout into one JoinRoom RPC. Each of the four hero equip slots
    /// becomes eight ushorts. A found item gives a leading 1 followed by equip, enchant, attr1,
    /// enchantAttr1, attr2, enchantAttr2 and evoCount. A missing item gives all zeros.
    /// </summary>
    public void joinRoom(int pvpType, int startProp, int[] buffs, bool isFirstTime)
    {
        UserData ins = UserData.Instance;
        var curHero = ins.CurrentHero;

        Spark.SparkLog.Log("Joining room... and current pet :"+ins.currentPetCfg);

        // SingleOrDefault throws if two owned equips share the slot's id, and returns null if none
        // matches.
        var heroEquip4 = ins.Equips.SingleOrDefault(s => (long)s.id == curHero.equip0);
        var heroEquip5 = ins.Equips.SingleOrDefault(s => (long)s.id == curHero.equip1);
        var heroEquip6 = ins.Equips.SingleOrDefault(s => (long)s.id == curHero.equip2);
        var heroEquip7 = ins.Equips.SingleOrDefault(s => (long)s.id == curHero.equip3);
        var equip4 = heroEquip4 == null ?
            new ushort[8] :
            new ushort[8] {1, (ushort)heroEquip4.equip, (ushort)heroEquip4.enchant, (ushort)heroEquip4.attr1, (ushort)heroEquip4.enchantAttr1, (ushort)heroEquip4.attr2, (ushort)heroEquip4.enchantAttr2, (ushort)heroEquip4.evoCount};
        var equip5 = heroEquip5 == null ?
            new ushort[8] :
            new ushort[8] {1, (ushort)heroEquip5.equip, (ushort)heroEquip5.enchant, (ushort)heroEquip5.attr1, (ushort)heroEquip5.enchantAttr1, (ushort)heroEquip5.attr2, (ushort)heroEquip5.enchantAttr2, (ushort)heroEquip5.evoCount};
        var equip6 = heroEquip6 == null ?
            new ushort[8] :
            new ushort[8] {1, (ushort)heroEquip6.equip, (ushort)heroEquip6.enchant, (ushort)heroEquip6.attr1, (ushort)heroEquip6.enchantAttr1, (ushort)heroEquip6.attr2, (ushort)heroEquip6.enchantAttr2, (ushort)heroEquip6.evoCount};
        var equip7 = heroEquip7 == null ?
            new ushort[8] :
            new ushort[8] {1, (ushort)heroEquip7.equip, (ushort)heroEquip7.enchant, (ushort)heroEquip7.attr1, (ushort)heroEquip7.enchantAttr1, (ushort)heroEquip7.attr2, (ushort)heroEquip7.enchantAttr2, (ushort)heroEquip7.evoCount};

        int[] propIds = ins.getPropIds();
        var bountyMatch = ins.GetPVPBountyCount();
        var bountyScore = ins.bountyScore;
        var blackMan = ins.GetPVPBlackCount();

        // The arguments are positional. The lobby's JoinRoom handler must expect exactly this
        // order and these types, including the narrowing casts to byte and ushort.
        Lobby.RPC("JoinRoom", LobbyPeer.lobby,
            (uint)ins.id, ins.currentHeroCfg, ins.name, URRestRequest.token, (byte)pvpType, (byte)ins.pvpRank, (ushort)ins.CurrentHero.level, ins.currentPetCfg, (ushort)ins.CurrentPet.level, buffs, startProp, isFirstTime, propIds, ins.tail, (byte)ins.CurrentHero.star, (byte)ins.CurrentPet.star, 
            equip4, equip5, equip6, equip7, ins.level, ins.pvpPoint,
            bountyMatch, bountyScore, blackMan, RMDEMO_Manager.Ver);
    }

    /// <summary>
    /// The leading bool is ignored. Only the level names are passed on.
    /// </summary>
    [RPC]
    void OnJoinedRoom(bool useless, string[] levelNames)
    {
        if (listener != null)
            listener.OnJoinedRoom(levelNames);
    }

    [RPC]
    void OnRoomPlayerChange(bool dummy, AccountWaitInfo[] infos)
    {
        if (listener != null)
            listener.OnRoomPlayerChange(infos);
    }

    [RPC]
    void OnPlayerVote(bool useless, sbyte[] votes)
    {
        Spark.SparkLog.Log("Vote changed.");
        if (listener != null)
            listener.OnMapVoteChanged(votes);
    }

    public void VoteMap(sbyte mapIndex)
    {
        Lobby.RPC("playerVote", LobbyPeer.lobby, mapIndex);
    }

    /// <summary>
    /// Sends the raw index to the separate playerVoteTest RPC, not to playerVote.
    /// </summary>
    public void LoadLevelTest(sbyte testLevel)
    {
        var level = testLevel;
        Lobby.RPC("playerVoteTest", LobbyPeer.lobby, level);
    }
    void AccountManager_OnRegisterFailed(string name, AccountError error)
    {
        Spark.SparkLog.Log("account register failed:" + error);
    }

    void AccountManager_OnAccountRegistered(Account account)
    {
        Spark.SparkLog.Log("account registered:" + account);
        doLogin();
    }

    /// <summary>
    /// On InvalidPassword, registers an account with passport as both the name and the password,
    /// and the registered handler then logs in again. The listener is told about every failure.
    /// LobbyClientListener also restarts the PVP race on this same error.
    /// </summary>
    void AccountManager_OnLogInFailed(string name, AccountError error)
    {
        Spark.SparkLog.Log(error);
        if (error == AccountError.InvalidPassword)
            AccountManager.RegisterAccount(passport, passport);
        
        if (listener != null)
            listener.OnLogInFailed(error);
    }

    void AccountManager_OnAccountLoggedOut(Account account)
    {
        Spark.SparkLog.Log("Account logout");
    }

    void AccountManager_OnAccountLoggedIn(Account account)
    {
        Spark.SparkLog.Log("Account login");
        if (listener != null)
            listener.OnConnectedToLobby();
    }

    /// <summary>
    /// Starts the login as soon as the transport connects. The listener hears about the connection
    /// only after the login succeeds.
    /// </summary>
    void uLobby_OnConnected()
    {
        Spark.SparkLog.Log("Connected to lobby!");   
        doLogin();
    }

    /// <summary>
    /// Sends the disconnect time to URTCPClient as well as the local log, then lets the listener
    /// react.
    /// </summary>
    void uLobby_OnDisconnected()
    {
		string goesDisconnect = "disconnected from lobby time=" + Time.realtimeSinceStartup;
		Spark.SparkLog.Log (goesDisconnect);
		URTCPClient.Instance.SendLog (goesDisconnect);
        if (listener != null)
            listener.OnDisconnect();
    }

    void uLobby_OnFailedToConnect(LobbyConnectionError error)
    {
        if (listener != null)
            listener.OnFailedToConnect();
    }
}
