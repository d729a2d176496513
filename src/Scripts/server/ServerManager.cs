/*
 * Runs the battle server. Start reads map, host, port and lobby settings from the command line,
 * opens a uLink server and a UNet server, and creates SLOT_COUNT ServerBattleManager instances
 * kept in a free stack. prepareMatch pops a free manager and maps each waiting player token to it.
 * onApprove admits only logins whose token is mapped, and onPlayerConnected hands the player to
 * that manager and removes the token. endAMatch returns a manager to the stack, and AutoClose
 * quits once every slot is free.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Spark;
using uLink;

using RalbeTia.Models;
using RalbeTia;
using RestSharp;

/**
 * @breif 战斗结束前一玩家的信息
 */
public struct URServerInfo
{
    /// <summary>
    /// onPlayerDisconnected casts a player's local data to this type to find the manager holding
    /// that player.
    /// </summary>
    public ServerBattleManager manager;
    public GameObject serverGO;
    public URServerInfo(ServerBattleManager manager, GameObject serverGO)
    {
        this.manager = manager;
        this.serverGO = serverGO;


    }

}
/**
 * @breif 每个玩家在战斗中得到的信息
 */
public class MatchData
{
	public uLink.NetworkPlayer player;

	//本轮战斗的英雄id，以及是否胜利
	public CurrentBattleInfo bInfo;

	public bool isReady;
	public bool dropped;
	public bool finished;
	public int finishOrder;
    public int victoryCoin;
    public uint id;
    public string name;

    public MatchData() {
    }

    /// <summary>
    /// Flattens the object for sending: the player becomes its numeric id, bInfo becomes a JSON
    /// string, and isReady is not carried over.
    /// </summary>
    public MatchDataRPC toRPC()
    {
        MatchDataRPC dataRPC = new MatchDataRPC();
        dataRPC.player = player.id;
        dataRPC.dropped = dropped;
        dataRPC.finished = finished;
        dataRPC.finishOrder = finishOrder;
        dataRPC.id = id;
        dataRPC.name = name;
        dataRPC.victoryCoin = victoryCoin;
        dataRPC.bInfo = RestSharp.SimpleJson.SerializeObject(bInfo);
        SparkLog.Log(dataRPC.bInfo);
        return dataRPC;
    }

}
public class MatchDataRPC
{
    public int player;
    public string bInfo;
    public bool dropped;
    public bool finished;
    public int finishOrder;
    public uint id;
    public string name;
    public int victoryCoin;

    public MatchDataRPC() { }

    /// <summary>
    /// A single deserializer is shared by all instances through this static field.
    /// </summary>
    private static RestSharp.Deserializers.JsonDeserializer jd = new RestSharp.Deserializers.JsonDeserializer();
    /// <summary>
    /// Reverses toRPC by parsing the bInfo JSON and rebuilding the NetworkPlayer from its id;
    /// isReady stays false.
    /// </summary>
    public MatchData toMatchData()
    {
        MatchData data = new MatchData();
        data.bInfo = jd.Deserialize<CurrentBattleInfo>(bInfo);
        data.dropped = dropped;
        data.finished = finished;
        data.finishOrder = finishOrder;
        data.id = id;
        data.name = name;
        data.victoryCoin = victoryCoin;
        data.player = new uLink.NetworkPlayer(player);
        return data;
    }
}

/// <summary>
/// Property-only player result; unlike MatchData it carries hero and isBlackMan and has no player
/// or name.
/// </summary>
public struct MatchDataRest
{
	public bool dropped
	{
		get;
		set;
	}
	public bool finished
	{
		get;
		set;
	}
	public int finishOrder
	{
		get;
		set;
	}
	public uint id
	{
		get;
		set;
	}
	public int hero
	{
		get;
		set;
	}
	public bool isBlackMan
	{
		get;
		set;
	}
	public int victoryCoin
	{
		get;
		set;
	}
}

/**
 * @breif 每个玩家在战斗中的英雄信息
 */
public class HeroInfo {
    public uLink.NetworkPlayer player;
    public string charaterName;
    public HeroInfo(uLink.NetworkPlayer player, string charaterName) {
        this.player = player;
        this.charaterName = charaterName;
    }
}

/// <summary>
/// server端的主体
/// </summary>
public class ServerManager : SparkSingleton<ServerManager> {
	/// <summary>
	/// Number of battle managers created in Start; AutoClose compares the free stack's count with
	/// it.
	/// </summary>
	public const int SLOT_COUNT = 10;
	// the state OnServerReady sends the lobby: 1 ready, 2 not ready (as ServerBattleManager sends it)
	public enum ServerPackErr : byte { RES_NOT_COMPLETE = 2 }
	/// <summary>
	/// These defaults are replaced in Start by the +LVNAME, +HOST, +PORT, +LOBBYHOST and +LOBBYPORT
	/// arguments when they are given.
	/// </summary>
	public string LEVEL_NAME = "PVP_Forest";
	public int SERVER_PORT = 7100;
	public string SERVER_HOST = "192.168.10.40";
	public string LOBBY_HOST = "192.168.10.40";
	public int LOBBY_PORT = 45000;
	
	//空闲的ServerBattleManager
	private Stack<ServerBattleManager> battleManagers = new Stack<ServerBattleManager>();

    /// <summary>
    /// Every manager created, free or busy, kept so UNet messages can find a battle by id.
    /// </summary>
    private List<ServerBattleManager> allBattleManagers = new List<ServerBattleManager>();
	
	private SparkServer server;

	private uLink.NetworkView serverNetworkView;
	private uLink.NetworkViewID serverViewId;

	public byte SERVER_TYPE = 0;


    //UNet
    private UNetWorkServer _unetSever;
    //关联映射
    private Dictionary<NetworkConnection, int> _Conn2UserId = new Dictionary<NetworkConnection, int>();


    /// <summary>
    /// 战场id与BattleManager对应关系
    /// </summary>
	private Dictionary<uint, ServerBattleManager> waitingBattles = new Dictionary<uint,ServerBattleManager>();


	/// <summary>
	/// Registers AccountWaitInfo's read and write methods with BitStreamCodec in Awake, before
	/// Start opens the server that sends that type.
	/// </summary>
	void Awake () {
		BitStreamCodec.AddAndMakeArray<AccountWaitInfo>(AccountWaitInfo.ReadMyClass, AccountWaitInfo.WriteMyClass);
	}

    /**
     * @breif 服务器初始化
     * 1.读取命令行参数
     * 2.创建服务器
     */
	IEnumerator Start () {
       
        // The uLink console GUI is enabled only when +console is passed and the component exists.
        if (System.Environment.GetCommandLineArgs().Contains("+console"))
        {
            uLinkConsoleGUI gui = GetComponent<uLinkConsoleGUI>();
            if (gui != null) gui.enabled = true;
        }

        
		//加载地图
		string arg = getArg("+LVNAME");
		if (arg != null) {
			LEVEL_NAME = arg;
			SparkLog.Log("Level Name: " + LEVEL_NAME);
		}
		//监听host
		arg = getArg("+HOST");
		if (arg != null) {
			SERVER_HOST = arg;
			SparkLog.Log("SERVER_HOST: " + SERVER_HOST);
		}
		//监听port
		arg = getArg("+PORT");
		if (arg != null) {
			// int.Parse throws on a non-numeric value, which ends Start at this point.
			SERVER_PORT = int.Parse(arg);
		}
        //lobby服务器监听host
		arg = getArg("+LOBBYHOST");
		if (arg != null) {
			LOBBY_HOST = arg;
		}
		//lobby服务器监听port
		arg = getArg("+LOBBYPORT");
		if (arg != null) {
			LOBBY_PORT = int.Parse(arg);
		}

		arg = getArg("+APIPATH");
		if (arg != null)
		{
			URRestServer.Instance.setAPIPath(arg);
		}

		server = GetComponent<SparkServer>();
		server.PlayerConnectedHandler = onPlayerConnected;
		server.PlayerDisconnectHandler = onPlayerDisconnected;
		server.PlayerApprovalHandler = onApprove;
		server.createServer(SERVER_PORT, 50);
		server.connectToLobby(LOBBY_HOST, LOBBY_PORT);

        GameObject battleManager = Resources.Load<GameObject>("Server/Manager/ServerBattleManager");
		float startTime = Time.realtimeSinceStartup;

		// One manager is created per frame with ids 1 to SLOT_COUNT, each given this object's
		// network view.
		for (int i = 0; i < SLOT_COUNT; i++) {
			GameObject bmObj = (GameObject)GameObject.Instantiate(battleManager);
			ServerBattleManager manager = bmObj.GetComponent<ServerBattleManager>();
			manager.init(i+1, LEVEL_NAME, networkView);
			battleManagers.Push(manager);
            allBattleManagers.Add(manager);
			yield return 1;
		}
		SparkLog.Log("init took " + (Time.realtimeSinceStartup - startTime));

        serverNetworkView = networkView;
		serverViewId = serverNetworkView.AllocateViewID();
        
        uLink.Network.config.timeoutDelay = 40f;
        
        Log4NetHelper.log(string.Format("[ServerManager] Server started, using map {0}", LEVEL_NAME)); 

        //UNet的初始化
        _unetSever = cachedGameObject.AddComponent<UNetWorkServer>();
        // UNet listens one port above the uLink port.
        _unetSever.Init(SERVER_HOST, SERVER_PORT + 1, 50);
        _unetSever.OnConnect = UnetOnConnect;
        _unetSever.OnDisconnect = UnetOnDisConnect;
        _unetSever.RegisterCustomHandler(UNetWorkMessage.URunMsgType.ClientReadyReq, OnClientReadyMsg);
    }

    #region ### UNet

    /// <summary>
    /// Finds the battle by group id among all managers, records which connection belongs to the
    /// player so SendMsg can reach it, then marks the player ready. Add throws if the same
    /// connection reports ready twice.
    /// </summary>
    void OnClientReadyMsg(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<UNetWorkMessage.ClientReadyMsg>();
        var groupId = msg.group;
        var playerId = msg.playerId;
        Log4NetHelper.log("[UNET]: OnClientReadyMsg,group=" + groupId + ",playerid=" + playerId);
        var serverBat = allBattleManagers.SingleOrDefault(s => s.id == groupId); //找到对应的战斗服务
        var matchData = serverBat.GetMatchDataByPlayerId(playerId);
        _Conn2UserId.Add(netMsg.conn, playerId);
        serverBat.ClientReady(matchData);
    }
    public void UnetDisConnect(uLink.NetworkPlayer player)
    {
    }

    void UnetOnConnect(NetworkConnection conn)
    {
    }

    void UnetOnDisConnect(NetworkConnection conn)
    {
        // Removing the mapping stops SendMsg from reaching that player.
        _Conn2UserId.Remove(conn);
    }

    /// <summary>
    /// Looks up the connection by player id. The default KeyValuePair has a null Key, so unknown
    /// players are skipped without error, and exceptions, such as two connections for one id, are
    /// logged rather than thrown.
    /// </summary>
    public void SendMsg(int playerId, UNetWorkMessage.URunMsgType type, MessageBase content)
	{
        try
        {
            var serverCon = _Conn2UserId.SingleOrDefault(s => s.Value == playerId);
            if (serverCon.Key != null) //如果二面找到对应的连接那么就发送，否则忽略
            {
                _unetSever.ServerSendMessage(serverCon.Key, type, content);
            }
        }
        catch (Exception e)
        {
            Log4NetHelper.log("[UNET]: SendMsg Err:"+e.Message);
        }
	}
    #endregion

    /// <summary>
    /// Arguments take the form name:value, and the text after the first colon is returned:
    /// "+PORT:7100" gives "7100". With no colon, IndexOf returns -1 and the whole argument comes
    /// back. SingleOrDefault throws if two arguments start with the same name.
    /// </summary>
    string getArg(string name) {
		var value = System.Environment.GetCommandLineArgs().SingleOrDefault(s => s.StartsWith(name));
		if (value != null) {
			return value.Substring(value.IndexOf(":")+1);
		}
		return null;
	}



    /**
   * @breif prapare匹配数据
   * @param id token
   * @param awos 每个玩家匹配对象的信息
   */
    public ServerBattleManager prepareMatch(byte id, IEnumerable<AccountWaitInfo> awis, int pvpType)
    {
        ServerBattleManager manager = battleManagers.Pop();
        while (manager.PrepareState != ePrepareState.IS_FREE)
        {
            Log4NetHelper.log(string.Format("[ServerManager] prepareMatch, pop server manger {0},but state is not free {1},pop another", manager.id, manager.PrepareState));
            manager = battleManagers.Pop();
            Log4NetHelper.log(string.Format("[ServerManager] prepareMatch,  another is {0}", manager.id));
        }
        if (manager != null)
        {
            manager.LobbyId = id;
            manager.RaceType = pvpType;
            foreach (AccountWaitInfo awi in awis)
            {
                //匹配到的"玩家"的token，即战场id以及使用哪个服务器战斗预备完毕的匹配对象
                //服务器端把匹配对象的信息也预备下来
                if (waitingBattles.ContainsKey(awi.id)) waitingBattles[awi.id] = manager;
                else waitingBattles.Add(awi.id, manager);

                Log4NetHelper.log(string.Format("[ServerManager] prepareMatch, userid={0},isAI={1},use battleManager={2},PVPType={3}", awi.id, awi.isAI, manager.id, pvpType));
            }
            StartCoroutine(manager.prepare(awis));
        }
        return manager;
    }

    //Client连服务器，被动调用
    void onApprove(uLink.NetworkPlayerApproval approval) {
        // Login data holds a username string and then a uint token, read in that order;
        // onPlayerConnected reads them the same way.
        var br = approval.loginData.GetRemainingBitStream();
        var username = br.ReadString();
        var token = br.ReadUInt32();

        //id不存在，不让Client连接上来
		if (waitingBattles.ContainsKey(token)) {
            // A known token is approved with the manager's view id, group, level position,
            // distance, race type and awis; any other token is denied.
            var manager = waitingBattles[token];
            approval.Approve(manager.networkView.viewID, uLink.Network.player, manager.networkView.group, manager.LevelPosition, manager.TotalDistance, manager.RaceType, manager.awis);
			Log4NetHelper.log("player approved. token:" + token);
		}
		else {
			Log4NetHelper.log("player denied. token:" + token);
			approval.Deny((uLink.NetworkConnectionError)81);
		}
    }

    //通过验证，参数中有Client的一些数据
    void onPlayerConnected(uLink.NetworkPlayer player) {
        uLink.BitStream br = player.loginData.GetRemainingBitStream();
        var username = br.ReadString();//玩家名
        uint token = br.ReadUInt32();
        
        // The indexer throws if the token is no longer waiting, and removing it lets each token
        // connect only once.
        ServerBattleManager manager = waitingBattles[token];
        manager.addPlayer(player, token);
        waitingBattles.Remove(token);

        Log4NetHelper.log(string.Format("[onPlayerConnected] Player {0} Connect,token(id)={1},battleManager{2}", player.id, token, manager.id));
    }

    public void endAMatch(ServerBattleManager manager)
    {
        // Frees a server slot, then pushes the manager back under a lock on the stack.
        server.freeSlot();
        lock (battleManagers)
        {
            battleManagers.Push(manager);
            Log4NetHelper.log(String.Format("[ServerManager] server freeSlot {0}", manager.id));
        }
    }

	/// <summary>
	/// Players without local data are ignored.
	/// </summary>
	void onPlayerDisconnected(uLink.NetworkPlayer player) {
        //Server可以根据具体情况在这里作出相应的处理
        if(player.GetLocalData() != null)
            ((URServerInfo)player.GetLocalData()).manager.disconnectPlayer(player);
    }

    #region 所有Match都结束后退出程序
    public void CloseConnectFromLobby()
    {
        StartCoroutine(AutoClose());
    }
    /// <summary>
    /// Every five seconds, checks whether all SLOT_COUNT managers are back in the free stack and
    /// quits the application once they are.
    /// </summary>
    IEnumerator AutoClose()
    {
        while (true)
        {
            if (battleManagers.Count == SLOT_COUNT)
            {
                Log4NetHelper.log(string.Format("[ServerManager] Application Quit!"));
                Application.Quit();
            }

            yield return new WaitForSeconds(5);
        }
    }
    #endregion
}
