/*
 * Server-side networking glue. It forwards uLink connect, approval and disconnect events to
 * optional handler delegates, starts an authoritative uLink server, and registers it with a uLobby
 * lobby. The lobby connection is retried whenever it fails or drops, until OnCloseServer sets
 * isDisconnectFromLobby. Awake hooks the lobby events and listener, so it must run before
 * connectToLobby, and the lobby RPCs PrepareMatch and OnCloseServer arrive through that listener.
 */
using System;
using UnityEngine;
using uLobby;


public class SparkServer : uLink.MonoBehaviour
    {

        public Action<uLink.NetworkPlayer> PlayerConnectedHandler;
        public Action<uLink.NetworkPlayerApproval> PlayerApprovalHandler;
        public Action<uLink.NetworkPlayer> PlayerDisconnectHandler;

        void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
        {
            UnityEngine.Debug.Log("new player " + player.id + " approved. ");
            if (PlayerConnectedHandler != null)
                PlayerConnectedHandler(player);
        }

        void uLink_OnPlayerApproval(uLink.NetworkPlayerApproval approval)
        {
            UnityEngine.Debug.Log("incoming connection: " + approval.info.sender);
            // With no handler, every incoming connection is approved. A set handler takes over the
            // approve or deny decision.
            if (PlayerApprovalHandler != null)
                PlayerApprovalHandler(approval);
            else approval.Approve();
        }

        void uLink_OnPlayerDisconnected(uLink.NetworkPlayer player)
        {
            UnityEngine.Debug.Log("player " + player.id + " disconnected.");
            // The player's buffered RPCs are removed before the handler is told.
            uLink.Network.RemoveRPCs(player);
            if (PlayerDisconnectHandler != null)
                PlayerDisconnectHandler(player);
        }


        int listenPort;

        int lobbyPort;
        string lobbyHost;

        public bool EnableLog = false;

        /// <summary>
        /// Create a server on specified port, with specified connection num.
        /// </summary>
        public void createServer(int port,int maxConnection)
        {
            UnityEngine.Debug.Log("create server on " + ServerManager.Instance.SERVER_HOST + ":" + port);

            // Stored for Lobby_OnConnected to advertise. If the lobby connects before createServer
            // runs, port 0 is registered.
            listenPort = port;
            uLink.Network.isAuthoritativeServer = true;
            uLink.NetworkConnectionError error =  uLink.Network.InitializeServer(maxConnection, port);
            // The result is only logged, and InitializeSecurity runs whatever the error.
            UnityEngine.Debug.Log(error);
            uLink.Network.InitializeSecurity();
        }


        /// <summary>
        /// Set only by OnCloseServer. It stops the reconnect attempts in both lobby failure
        /// handlers.
        /// </summary>
        bool isDisconnectFromLobby = false;
        /// <summary>
        /// server sdk for uLobby;
        /// </summary>
        public void connectToLobby(string host, int remotePort)
        {
            lobbyHost = host;
            lobbyPort = remotePort;
            doConnectLobby();
        }

        void doConnectLobby()
        {
            UnityEngine.Debug.Log("Connecting to Lobby.");
            uLobby.Lobby.ConnectAsServer(lobbyHost, lobbyPort);
        }


        void Awake()
        {
            uLobby.Lobby.AddListener(this);//注册rpc被调用
            uLobby.Lobby.OnDisconnected += Lobby_OnDisconnected;
            uLobby.Lobby.OnFailedToConnect += Lobby_OnFailedToConnect;
            uLobby.Lobby.OnConnected += Lobby_OnConnected;

            // Copied once at Awake, so later changes to EnableLog do not reach SparkLog.
            Spark.SparkLog.EnableLog = EnableLog;
        }

        void Lobby_OnConnected()
        {
            UnityEngine.Debug.Log("Lobby connected. Using level: " + ServerManager.Instance.LEVEL_NAME);
            //默认地址、端口、容量、其它信息
            uLobby.ServerRegistry.AddServer(ServerManager.Instance.SERVER_HOST, listenPort, 
                10, ServerManager.Instance.LEVEL_NAME, ServerManager.Instance.SERVER_TYPE);
        }

        void Lobby_OnFailedToConnect(LobbyConnectionError error)
        {
            UnityEngine.Debug.Log("failed to connect to lobby. Error:" + error);
            // The retry is immediate, with no delay between attempts.
            if(!isDisconnectFromLobby)
                doConnectLobby();
        }

        void Lobby_OnDisconnected()
        {
            UnityEngine.Debug.Log("lobby disconnected.");
            if (!isDisconnectFromLobby)
                doConnectLobby();
        }

        [RPC]
        void PrepareMatch(byte id,int pvpType, AccountWaitInfo[] awis)
        {
            ServerBattleManager bm = ServerManager.Instance.prepareMatch(id,awis,pvpType);
            // Only a null result is reported to the lobby, as (0, RES_NOT_COMPLETE). On success
            // nothing is sent from here.
            if(bm == null)
                Lobby.RPC("OnServerReady", uLobby.Lobby.lobby, new object[] { 0, (byte)ServerManager.ServerPackErr.RES_NOT_COMPLETE}); 
        }

        [RPC]
        void OnCloseServer()
        {
            // The flag is set before Disconnect, so the resulting Lobby_OnDisconnected does not
            // reconnect.
            isDisconnectFromLobby = true;
            Lobby.Disconnect(200);
            ServerManager.Instance.CloseConnectFromLobby(); 
        }

        /// <summary>
        /// 通过游戏时的指定条件反馈服务器空闲。在(战斗结束，屏蔽战斗消息，可以到lobby上设置)战局结束后立刻设置空闲，而不是掉线 
        /// </summary>
        public void freeSlot()
        {
            
            // Tells the lobby this server is free again, carrying no arguments.
            uLobby.Lobby.RPC("OnServerFreeSlot", uLobby.Lobby.lobby);
        }
    }
