// Stands in for uLobby (namespace uLobby: Lobby, LobbyPeer, LobbyConnectionStatus, LobbyConnectionError, ServerRegistry)
// and its client account API (namespace uLobbyClient: AccountManager, Account, AccountError). It keeps the connection and
// account state. The lobby is the server stand-in's (stubs/Server/Lobby.cs), reached over loopback TCP (uLink's Wire.cs);
// with no lobby there a connect attempt fails on a later frame. Lobby.Send is the one place where a call leaves this
// peer; what the lobby sends is taken at each frame (Pump): its RPCs, the account answers, the end of the connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;

namespace uLobby
{
    public enum LobbyConnectionStatus { Disconnected, Connecting, Connected, Disconnecting }

    public enum LobbyConnectionError
    {
        NoError = 0, ConnectionFailed = 15, AlreadyConnected = 16, InvalidPassword = 23, ConnectionTimeout = 14,
        IncompatibleVersions = 74, IncorrectParameters = -3
    }

    public class LobbyPeer : IEquatable<LobbyPeer>
    {
        public static readonly LobbyPeer lobby = new LobbyPeer(0);
        public readonly int id;

        public LobbyPeer(int id) { this.id = id; }
        public bool Equals(LobbyPeer other) { return other != null && other.id == id; }
        public override bool Equals(object obj) { return Equals(obj as LobbyPeer); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return id == 0 ? "lobby" : "peer " + id; }
    }

    public static class Lobby
    {
        static readonly List<Component> listeners = new List<Component>();
        static LobbyConnectionStatus status = LobbyConnectionStatus.Disconnected;
        static int attempt;

        static uLink.WireConnection link;
        static volatile uLink.WireConnection dialed;

        public static event Action OnConnected;
        public static event Action OnDisconnected;
        public static event Action<LobbyConnectionError> OnFailedToConnect;

        public static LobbyPeer lobby { get { return LobbyPeer.lobby; } }
        public static LobbyConnectionStatus connectionStatus { get { return status; } }
        public static bool isConnected { get { return status == LobbyConnectionStatus.Connected; } }
        public static bool isServer { get; private set; }
        public static IPEndPoint endpoint { get; private set; }
        public static float connectTimeout { get; set; } = 3f;

        // A script that receives the lobby's RPCs and the uLobby_On... messages.
        public static void AddListener(Component listener) { if (listener != null && !listeners.Contains(listener)) listeners.Add(listener); }

        public static void ConnectAsClient(IPEndPoint lobbyEndPoint) { Connect(lobbyEndPoint, false); }
        public static void ConnectAsServer(string host, int port) { ConnectAsServer(new uLink.NetworkEndPoint(host, port)); }
        public static void ConnectAsServer(IPEndPoint lobbyEndPoint) { Connect(lobbyEndPoint, true); }

        static void Connect(IPEndPoint lobbyEndPoint, bool asServer)
        {
            if (status != LobbyConnectionStatus.Disconnected)
            {
                Debug.LogError("uLobby: already connected or connecting to the lobby.");
                return;
            }
            endpoint = lobbyEndPoint;
            isServer = asServer;
            status = LobbyConnectionStatus.Connecting;
            int mine = ++attempt;
            new System.Threading.Thread(() =>
            {
                uLink.WireConnection made = uLink.WireConnection.Connect(lobbyEndPoint.Address.ToString(), lobbyEndPoint.Port);
                if (made == null) return;
                made.Tag = mine;
                made.Send("hello", asServer);
                dialed = made;
            }) { IsBackground = true, Name = "uLobby connect" }.Start();
            // Nobody answers: the attempt fails on a later frame.
            Engine.Schedule(Time.time + connectTimeout, () =>
            {
                if (status != LobbyConnectionStatus.Connecting || mine != attempt) return;
                status = LobbyConnectionStatus.Disconnected;
                OnFailedToConnect?.Invoke(LobbyConnectionError.ConnectionTimeout);
                Tell("uLobby_OnFailedToConnect", LobbyConnectionError.ConnectionTimeout);
            });
        }

        // Back to the state at program start (for the frame driver's Reset).
        internal static void Reset()
        {
            status = LobbyConnectionStatus.Disconnected;
            attempt++;
            link?.Close();
            link = null;
            listeners.Clear();
            OnConnected = null;
            OnDisconnected = null;
            OnFailedToConnect = null;
            uLobbyClient.AccountManager.Clear();
        }

        public static void Disconnect() { Disconnect(0); }

        public static void Disconnect(int timeout)
        {
            LobbyConnectionStatus was = status;
            attempt++;
            status = LobbyConnectionStatus.Disconnected;
            link?.Close();
            link = null;
            uLobbyClient.AccountManager.Reset();
            if (was == LobbyConnectionStatus.Connected)
            {
                OnDisconnected?.Invoke();
                Tell("uLobby_OnDisconnected", null);
            }
        }

        // Calls a lobby-side function; only a connected peer can.
        public static void RPC(string rpcName, LobbyPeer target, params object[] args)
        {
            if (status != LobbyConnectionStatus.Connected)
            {
                Debug.LogError("uLobby: can't send RPC '" + rpcName + "', not connected to the lobby.");
                return;
            }
            Send(rpcName, target, args ?? new object[0]);
        }

        /// <summary>
        /// The target is ignored: every call goes over the single link to the lobby, whereas uLobby
        /// delivers an RPC to the peer it names.
        /// </summary>
        internal static bool Send(string rpcName, LobbyPeer target, object[] args)
        {
            if (link == null) return false;
            link.Send(rpcName, args);
            return true;
        }

        // Takes what arrived since the last frame (called by the frame loop).
        internal static void Pump()
        {
            uLink.WireConnection made = dialed;
            if (made != null)
            {
                dialed = null;
                if (status == LobbyConnectionStatus.Connecting && (int)made.Tag == attempt)
                {
                    link = made;
                    Connected();
                }
                else made.Close();
            }
            uLink.WireConnection from = link;
            while (from != null && from == link && from.Received.TryDequeue(out var call))
            {
                object[] args = call.Value;
                switch (call.Key)
                {
                    case null: Disconnect(); break;
                    // Only log-in answers are handled here, so OnAccountRegistered and
                    // OnRegisterFailed are never raised by a lobby reply in this stub, unlike
                    // uLobby, which reports the outcome of RegisterAccount through them.
                    case "LoggedIn": uLobbyClient.AccountManager.LoggedIn(new uLobbyClient.Account((string)args[0], (string)args[1])); break;
                    case "LogInFailed": uLobbyClient.AccountManager.LogInFailed((string)args[0], (uLobbyClient.AccountError)(int)args[1]); break;
                    default: Receive(call.Key, args); break;
                }
            }
        }

        // The lobby answered the connect.
        static void Connected()
        {
            if (status != LobbyConnectionStatus.Connecting) return;
            status = LobbyConnectionStatus.Connected;
            OnConnected?.Invoke();
            Tell("uLobby_OnConnected", null);
        }

        internal static void Receive(string rpcName, object[] args)
        {
            bool found = false;
            foreach (UnityEngine.MonoBehaviour script in listeners.OfType<UnityEngine.MonoBehaviour>().Where(l => l != null).ToList())
                found |= uLink.Network.InvokeRPC(script, rpcName, args,
                    new uLink.NetworkMessageInfo(uLink.NetworkPlayer.server, uLink.Network.timeInMillis, uLink.NetworkFlags.Normal, null));
            if (!found) Debug.LogError("uLobby: no listener has an RPC function '" + rpcName + "'.");
        }

        static void Tell(string message, object arg)
        {
            foreach (Component l in listeners.Where(l => l != null).ToList())
                l.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class ServerInfo
    {
        public string host;
        public int port;
        public int maxPlayers;
        public string name;
        public byte type;
        public override string ToString() { return name + " " + host + ":" + port + " (" + maxPlayers + " players, type " + type + ")"; }
    }

    // The game servers this peer announced to the lobby (as a server); kept here and sent on when connected.
    public static class ServerRegistry
    {
        static readonly List<ServerInfo> servers = new List<ServerInfo>();

        public static void AddServer(string host, int port, int maxPlayers, string name, byte type)
        {
            servers.RemoveAll(s => s.host == host && s.port == port);
            var info = new ServerInfo { host = host, port = port, maxPlayers = maxPlayers, name = name, type = type };
            servers.Add(info);
            if (Lobby.isConnected) Lobby.Send("AddServer", LobbyPeer.lobby, new object[] { host, port, maxPlayers, name, type });
        }
    }
}

namespace uLobbyClient
{
    using uLobby;

    public enum AccountError { InvalidName, InvalidPassword, NameAlreadyExists, AlreadyLoggedIn, NotLoggedIn, NotConnected }

    public class Account
    {
        public readonly string name;
        public readonly string id;

        public Account(string id, string name) { this.id = id; this.name = name; }
        public override string ToString() { return name + " (" + id + ")"; }
    }

    public static class AccountManager
    {
        static Account loggedIn;

        public static event Action<Account> OnAccountLoggedIn;
        public static event Action<Account> OnAccountLoggedOut;
        public static event Action<string, AccountError> OnLogInFailed;
        public static event Action<Account> OnAccountRegistered;
        public static event Action<string, AccountError> OnRegisterFailed;

        public static void LogIn(string name, string password)
        {
            if (!Lobby.isConnected) { OnLogInFailed?.Invoke(name, AccountError.NotConnected); return; }
            if (loggedIn != null) { OnLogInFailed?.Invoke(name, AccountError.AlreadyLoggedIn); return; }
            Lobby.Send("LogIn", LobbyPeer.lobby, new object[] { name, password });
        }

        public static void RegisterAccount(string name, string password)
        {
            if (!Lobby.isConnected) { OnRegisterFailed?.Invoke(name, AccountError.NotConnected); return; }
            Lobby.Send("RegisterAccount", LobbyPeer.lobby, new object[] { name, password });
        }

        // The lobby's answers (taken by Lobby.Pump).
        internal static void LoggedIn(Account account) { loggedIn = account; OnAccountLoggedIn?.Invoke(account); }
        internal static void LogInFailed(string name, AccountError error) { OnLogInFailed?.Invoke(name, error); }

        internal static void Clear()
        {
            loggedIn = null;
            OnAccountLoggedIn = OnAccountLoggedOut = OnAccountRegistered = null;
            OnLogInFailed = OnRegisterFailed = null;
        }

        internal static void Reset()
        {
            Account was = loggedIn;
            loggedIn = null;
            if (was != null) OnAccountLoggedOut?.Invoke(was);
        }
    }
}
