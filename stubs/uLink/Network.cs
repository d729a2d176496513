// Stands in for uLink's Network (peer state, view ids, RPC delivery, Instantiate/Destroy, groups, buffered RPCs, clock),
// NetworkTime, NetworkConfig, NetworkPlayerApproval and NetworkSocket. What reaches this peer runs here; what reaches
// another goes through Network.Send, over a loopback TCP connection per client (Wire.cs; NetworkNet.cs holds the
// connection side): a server listens on its port, a client connects, is approved, and then the server relays.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

namespace uLink
{
    /// <summary>
    /// Only timeoutDelay, handshakeRetryDelay and handshakeRetriesMaxCount are read in this stub
    /// (by Connect); batchSendAtEndOfFrame and socketType have no effect here.
    /// </summary>
    public class NetworkConfig
    {
        public float timeoutDelay = 10f;
        public float handshakeRetryDelay = 2.5f;
        public int handshakeRetriesMaxCount = 5;
        public bool batchSendAtEndOfFrame = true;
        public Type socketType;
    }

    public static class NetworkTime
    {
        public static double serverTime { get { return Network.time; } }
        public static double localTime { get { return Time.realtimeSinceStartup; } }
    }

    // What a connecting client sent, handed to uLink_OnPlayerApproval on the server.
    public class NetworkPlayerApproval
    {
        public readonly NetworkMessageInfo info;
        public readonly BitStream loginData;
        internal bool? approved;
        internal object[] approvalData;
        internal NetworkConnectionError denyReason;

        public NetworkPlayerApproval(NetworkPlayer player, BitStream loginData)
        {
            info = new NetworkMessageInfo(player, Network.timeInMillis, NetworkFlags.Normal, null);
            this.loginData = loginData ?? new BitStream(false);
        }

        public bool isDenied { get { return approved == false; } }
        public void Approve(params object[] approvalData) { approved = true; this.approvalData = approvalData; }
        public void Deny(NetworkConnectionError reason) { approved = false; denyReason = reason; }
    }

    public abstract class NetworkSocket
    {
        public abstract void Bind(NetworkEndPoint listenEndPoint);
        public abstract void Close(int timeout);
        public abstract int ReceivePacket(byte[] buffer, int offset, int size, out NetworkEndPoint sourceEndPoint, out double localTimeRecv);
        public abstract int SendPacket(byte[] buffer, int offset, int size, NetworkEndPoint targetEndPoint);
        public abstract int availableData { get; }
        public abstract NetworkEndPoint listenEndPoint { get; }
        public abstract int receiveBufferSize { get; set; }
        public abstract int sendBufferSize { get; set; }
    }

    // One message between peers, as it leaves this one (NetworkNet.cs writes it to the connection).
    internal class PeerMessage
    {
        public enum Kind { RPC, Instantiate, Destroy, RemoveRPCs }
        public Kind kind;
        public NetworkPlayer sender;
        public NetworkFlags flags;
        public NetworkViewID viewID;
        public NetworkGroup group;
        public string name;
        public RPCMode? mode;
        public NetworkPlayer[] targets;
        public object[] args;
        public ulong timeInMillis;
        public string[] prefabs;
        public Vector3 position;
        public Quaternion rotation;
    }

    internal class PlayerState
    {
        public BitStream loginData;
        public NetworkEndPoint endpoint;
        public object localData;
        public int lastPing;
        public int averagePing;
    }

    public static partial class Network
    {
        static NetworkPeerType peer = NetworkPeerType.Disconnected;
        static NetworkPlayer localPlayer = NetworkPlayer.unassigned;
        static long clockOffsetMillis;
        static int lastViewID;
        static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
        static readonly Dictionary<NetworkPlayer, PlayerState> players = new Dictionary<NetworkPlayer, PlayerState>();
        static readonly List<NetworkPlayer> connected = new List<NetworkPlayer>();
        static readonly Dictionary<NetworkGroup, NetworkGroupFlags> groupFlags = new Dictionary<NetworkGroup, NetworkGroupFlags>();
        static readonly Dictionary<NetworkPlayer, HashSet<NetworkGroup>> playerGroups = new Dictionary<NetworkPlayer, HashSet<NetworkGroup>>();
        static readonly List<PeerMessage> bufferedRPCs = new List<PeerMessage>();
        static readonly List<PeerMessage> bufferedInstantiates = new List<PeerMessage>();

        // What this client sends with its connect request (read by the server's approval).
        internal static BitStream ownLoginData;

        public static NetworkConfig config = new NetworkConfig();
        public static bool isAuthoritativeServer { get; set; }
        public static bool isMessageQueueRunning { get; set; } = true;

        public static bool isServer { get { return peer == NetworkPeerType.Server; } }
        public static NetworkPlayer player { get { return localPlayer; } }

        // The data the server passed to Approve, for the client to read in uLink_OnConnectedToServer.
        public static BitStream approvalData { get; internal set; } = new BitStream(false);

        public static NetworkView[] networkViews { get { return views.Values.Where(v => v != null).ToArray(); } }

        public static ulong timeInMillis { get { return (ulong)Math.Max(0L, (long)(Time.realtimeSinceStartup * 1000.0) + clockOffsetMillis); } }
        public static double time { get { return timeInMillis / 1000.0; } }

        internal static PlayerState GetPlayerState(NetworkPlayer p)
        {
            if (!players.TryGetValue(p, out PlayerState s)) players[p] = s = new PlayerState();
            return s;
        }

        // Server side -----------------------------------------------------------------------------------------------------

        public static NetworkConnectionError InitializeServer(int maxConnections, int listenPort) { return InitializeServer(maxConnections, listenPort, false); }

        /// <summary>
        /// useNat is ignored and no NAT punchthrough is set up, unlike in uLink; maxConnections is
        /// only checked for being negative, so more clients than that can still be approved.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int maxConnections, int listenPort, bool useNat)
        {
            if (peer != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (maxConnections < 0 || listenPort < 0 || listenPort > 65535) return NetworkConnectionError.IncorrectParameters;
            try { Listen(listenPort); }
            catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
            peer = NetworkPeerType.Server;
            localPlayer = NetworkPlayer.server;
            Engine.Schedule(Time.time, () => { if (isServer) Broadcast("uLink_OnServerInitialized", localPlayer); });
            return NetworkConnectionError.NoError;
        }

        public static void InitializeSecurity() { InitializeSecurity(true); }
        /// <summary>
        /// Does nothing in this stub, so the connections stay unencrypted; uLink's
        /// InitializeSecurity turns on encryption of the traffic.
        /// </summary>
        public static void InitializeSecurity(bool includingCellServers) { }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { CloseConnection(target, sendDisconnectionNotification, 0); }

        /// <summary>
        /// The timeout is ignored, and the server always tells the dropped client before closing
        /// its link, whatever sendDisconnectionNotification says.
        /// </summary>
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification, int timeout)
        {
            if (!connected.Remove(target)) return;
            if (isServer) Drop(target, true);
            if (isServer) Engine.Schedule(Time.time, () => Broadcast("uLink_OnPlayerDisconnected", target));
            else Engine.Schedule(Time.time, () => EndConnection(NetworkDisconnection.Disconnected));
        }

        public static void SetGroupFlags(NetworkGroup group, NetworkGroupFlags flags) { groupFlags[group] = flags; }
        public static NetworkGroupFlags GetGroupFlags(NetworkGroup group) { return groupFlags.TryGetValue(group, out NetworkGroupFlags f) ? f : NetworkGroupFlags.None; }

        public static void AddPlayerToGroup(NetworkPlayer target, NetworkGroup group)
        {
            if (!playerGroups.TryGetValue(target, out HashSet<NetworkGroup> set)) playerGroups[target] = set = new HashSet<NetworkGroup>();
            set.Add(group);
        }

        public static bool IsPlayerInGroup(NetworkPlayer target, NetworkGroup group)
        {
            return playerGroups.TryGetValue(target, out HashSet<NetworkGroup> set) && set.Contains(group);
        }

        // Client side -----------------------------------------------------------------------------------------------------

        public static NetworkConnectionError Connect(IPEndPoint server) { return Connect(server, ""); }

        /// <summary>
        /// The password is neither sent nor checked in this stub, unlike uLink, where a server with
        /// an incoming password refuses a client that gives a wrong one.
        /// </summary>
        public static NetworkConnectionError Connect(IPEndPoint server, string password, params object[] loginData)
        {
            if (server == null) return NetworkConnectionError.EmptyConnectTarget;
            if (peer == NetworkPeerType.Server || peer == NetworkPeerType.Client) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (peer == NetworkPeerType.Connecting) return NetworkConnectionError.AlreadyConnectedToServer;
            var login = new BitStream(false);
            foreach (object o in loginData ?? new object[0]) login.WriteObject(typeof(object), o);
            GetPlayerState(NetworkPlayer.server).endpoint = server as NetworkEndPoint ?? new NetworkEndPoint(server);
            ownLoginData = login;
            peer = NetworkPeerType.Connecting;
            Dial(server.Address.ToString(), server.Port, login.GetDataByteArray());
            // Nobody answers: after the handshake retries the attempt fails on a later frame.
            float wait = Math.Max(config.handshakeRetryDelay * Math.Max(config.handshakeRetriesMaxCount, 1), 0f);
            Engine.Schedule(Time.time + Math.Min(wait, config.timeoutDelay), () =>
            {
                if (peer != NetworkPeerType.Connecting) return;
                peer = NetworkPeerType.Disconnected;
                Broadcast("uLink_OnFailedToConnect", NetworkConnectionError.ConnectionTimeout);
            });
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect() { Disconnect(200); }

        /// <summary>
        /// The timeout is ignored: the links are closed at once.
        /// </summary>
        public static void Disconnect(int timeout)
        {
            if (peer == NetworkPeerType.Disconnected) return;
            bool wasServer = isServer;
            bool wasConnected = peer != NetworkPeerType.Connecting;
            peer = NetworkPeerType.Disconnected;
            CloseLinks();
            if (wasConnected) Broadcast(wasServer ? "uLink_OnServerUninitialized" : "uLink_OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
            ResetPeer();
        }

        internal static void EndConnection(NetworkDisconnection mode)
        {
            if (peer != NetworkPeerType.Client) return;
            peer = NetworkPeerType.Disconnected;
            CloseLinks();
            Broadcast("uLink_OnDisconnectedFromServer", mode);
            ResetPeer();
        }

        // Back to the state at program start (for the frame driver's Reset).
        internal static void Reset()
        {
            peer = NetworkPeerType.Disconnected;
            CloseLinks();
            ResetPeer();
            lastViewID = 0;
            views.Clear();
            groupFlags.Clear();
            approvalData = new BitStream(false);
            config = new NetworkConfig();
            isAuthoritativeServer = false;
            isMessageQueueRunning = true;
        }

        static void ResetPeer()
        {
            localPlayer = NetworkPlayer.unassigned;
            connected.Clear();
            players.Clear();
            playerGroups.Clear();
            bufferedRPCs.Clear();
            bufferedInstantiates.Clear();
            ownLoginData = null;
            clockOffsetMillis = 0;
        }

        // Clock and ping --------------------------------------------------------------------------------------------------

        public static void ResynchronizeClock(double durationInSeconds) { ResynchronizeClock(durationInSeconds, 5); }
        /// <summary>
        /// Does nothing here, so the clock offset stays the one set when the connection was
        /// approved; uLink's ResynchronizeClock measures the offset to the server again over the
        /// given duration.
        /// </summary>
        public static void ResynchronizeClock(double durationInSeconds, int maxSamples) { }
        internal static void SetClockOffset(long offsetMillis) { clockOffsetMillis = offsetMillis; }

        public static int GetLastPing(NetworkPlayer target) { return target == localPlayer ? 0 : GetPlayerState(target).lastPing; }
        public static int GetAveragePing(NetworkPlayer target) { return target == localPlayer ? 0 : GetPlayerState(target).averagePing; }

        // View ids --------------------------------------------------------------------------------------------------------

        internal static NetworkViewID AllocateViewID() { return new NetworkViewID(++lastViewID, localPlayer); }

        internal static void RegisterView(NetworkView view)
        {
            if (view.id.isUnassigned) return;
            if (views.TryGetValue(view.id.id, out NetworkView other) && other != view && other != null)
            {
                view.id = NetworkViewID.unassigned;   // a plain copy of a registered view starts unassigned
                view.ownerPlayer = NetworkPlayer.unassigned;
                return;
            }
            views[view.id.id] = view;
        }

        internal static void UnregisterView(NetworkView view)
        {
            if (!view.id.isUnassigned && views.TryGetValue(view.id.id, out NetworkView v) && ReferenceEquals(v, view)) views.Remove(view.id.id);
        }

        internal static NetworkView FindView(NetworkViewID id)
        {
            return views.TryGetValue(id.id, out NetworkView v) && v != null ? v : null;
        }

        // RPC -------------------------------------------------------------------------------------------------------------

        internal static void SendRPC(NetworkView view, NetworkFlags flags, string name, RPCMode? mode, NetworkPlayer[] targets, object[] args)
        {
            var msg = new PeerMessage
            {
                kind = PeerMessage.Kind.RPC, sender = localPlayer, flags = flags, viewID = view.id, group = view.group, name = name,
                mode = mode, targets = targets, args = args ?? new object[0], timeInMillis = timeInMillis
            };
            bool local = mode.HasValue ? ReachesThisPeer(mode.Value, view) : targets.Any(t => t == localPlayer);
            bool remote = mode.HasValue ? mode.Value != RPCMode.Server || !isServer : targets.Any(t => t != localPlayer);
            if (isServer && mode.HasValue && mode.Value != RPCMode.Server && (flags & NetworkFlags.Unbuffered) == 0) bufferedRPCs.Add(msg);
            if (remote) Send(msg);
            if (local) Invoke(view, name, msg.args, new NetworkMessageInfo(localPlayer, msg.timeInMillis, flags, view));
        }

        // Whether an RPC sent with this mode from this peer also runs here (Unity's rules: Others never reaches the sender).
        static bool ReachesThisPeer(RPCMode mode, NetworkView view)
        {
            switch (mode)
            {
                case RPCMode.Server: return isServer;
                case RPCMode.All: return true;
                case RPCMode.Owner: return view.isOwner;
                case RPCMode.Proxy: return view.isProxy;
                case RPCMode.AllExceptOwner: return !view.isOwner;
                default: return false;
            }
        }

        // Runs an RPC on every script of the view's object that has an [RPC] method of that name.
        internal static void Invoke(NetworkView view, string name, object[] args, NetworkMessageInfo info)
        {
            if (view == null || view.gameObject == null) return;
            // Each receiver reads a stream argument from its start, as one sent over the wire would be.
            args = args.Select(a => a is BitStream b ? new BitStream(b.GetDataByteArray(), b.isTypeSafe) : a).ToArray();
            bool found = false;
            foreach (UnityEngine.MonoBehaviour script in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
                found |= InvokeRPC(script, name, args, info);
            if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'.");
        }

        // Calls the [RPC] method of that name on one script: arguments converted to the parameter types, the
        // NetworkMessageInfo appended when the method asks for it, a coroutine started when it returns IEnumerator.
        internal static bool InvokeRPC(UnityEngine.MonoBehaviour script, string name, object[] args, NetworkMessageInfo info)
        {
            MethodInfo m = FindRPC(script.GetType(), name, args.Length);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            bool wantsInfo = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
            int count = wantsInfo ? ps.Length - 1 : ps.Length;
            if (args.Length != count)
                Debug.LogWarning("RPC " + name + " on " + script.GetType().Name + " takes " + count + " arguments but was sent " + args.Length + ".");
            var values = new object[ps.Length];
            for (int i = 0; i < count; i++) values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : Default(ps[i].ParameterType);
            if (wantsInfo) values[ps.Length - 1] = info;
            try
            {
                object result = m.Invoke(script, values);
                if (result is IEnumerator routine) script.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        static MethodInfo FindRPC(Type type, string name, int argCount)
        {
            var found = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
                found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetCustomAttributes(true).Any(a => a.GetType().Name == "RPCAttribute")));
            if (found.Count == 0) return null;
            Func<MethodInfo, int> count = m =>
            {
                var ps = m.GetParameters();
                return ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo) ? ps.Length - 1 : ps.Length;
            };
            return found.FirstOrDefault(m => count(m) == argCount) ?? found.OrderBy(m => Math.Abs(count(m) - argCount)).First();
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return Default(type);
            if (type.IsInstanceOfType(value)) return value;
            if (value is Vector3 v3 && type == typeof(Vector2)) return (Vector2)v3;
            if (value is Vector2 v2 && type == typeof(Vector3)) return (Vector3)v2;
            if (type.IsEnum) return Enum.ToObject(type, value);
            if (value is Enum) value = System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            if (type.IsArray && value is Array a)
            {
                Array result = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) result.SetValue(Convert(a.GetValue(i), type.GetElementType()), i);
                return result;
            }
            try { return System.Convert.ChangeType(value, type); }
            catch (Exception) { return value; }
        }

        static object Default(Type type) { return type.IsValueType ? Activator.CreateInstance(type) : null; }

        public static void RemoveRPCs(NetworkPlayer playerTarget) { bufferedRPCs.RemoveAll(m => m.sender == playerTarget); }
        public static void RemoveRPCs(NetworkViewID viewID) { bufferedRPCs.RemoveAll(m => m.viewID == viewID); }

        // Instantiate / Destroy -------------------------------------------------------------------------------------------

        public static GameObject Instantiate(NetworkPlayer owner, string proxyPrefab, string ownerPrefab, string serverPrefab,
            Vector3 position, Quaternion rotation, NetworkGroup group, params object[] initialData)
        {
            string local = isServer ? serverPrefab : owner == localPlayer || owner.isUnassigned ? ownerPrefab : proxyPrefab;
            GameObject prefab = Resources.Load<GameObject>(local);
            if (prefab == null) { Debug.LogError("Network.Instantiate: no prefab '" + local + "'."); return null; }
            return Create(owner, prefab, new[] { proxyPrefab, ownerPrefab, serverPrefab }, position, rotation, group, initialData);
        }

        static GameObject Create(NetworkPlayer owner, GameObject prefab, string[] prefabNames, Vector3 position, Quaternion rotation,
            NetworkGroup group, object[] initialData)
        {
            var data = new BitStream(false);
            foreach (object o in initialData ?? new object[0]) data.WriteObject(typeof(object), o);
            NetworkPlayer realOwner = owner.isUnassigned ? localPlayer : owner;
            NetworkViewID id = new NetworkViewID(AllocateViewID().id, realOwner);
            var msg = new PeerMessage
            {
                kind = PeerMessage.Kind.Instantiate, sender = localPlayer, viewID = id, group = group, prefabs = prefabNames,
                position = position, rotation = rotation, args = new object[] { data.GetDataByteArray() }, timeInMillis = timeInMillis
            };
            if (isServer) bufferedInstantiates.Add(msg);
            Send(msg);
            return Spawn(prefab, msg, prefabNames[isServer ? 2 : realOwner == localPlayer ? 1 : 0]);
        }

        // The object of an instantiation on this peer: the view set as the instantiating peer gave it, then told.
        static GameObject Spawn(GameObject prefab, PeerMessage msg, string prefabName)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab, msg.position, msg.rotation);
            NetworkView view = go.GetComponent<NetworkView>() ?? go.AddComponent<NetworkView>();
            view.SetViewID(msg.viewID, msg.viewID.owner);
            view.group = msg.group;
            view.prefabName = prefabName;
            view.initialDataValue = new BitStream((byte[])msg.args[0], false);
            go.SendMessage("uLink_OnNetworkInstantiate", new NetworkMessageInfo(msg.sender, msg.timeInMillis, NetworkFlags.Normal, view),
                SendMessageOptions.DontRequireReceiver);
            return go;
        }

        public static void Destroy(GameObject target)
        {
            NetworkView view = target != null ? target.GetComponent<NetworkView>() : null;
            if (view == null) { Debug.LogError("Network.Destroy: the object has no NetworkView."); return; }
            Destroy(view);
        }

        public static void Destroy(NetworkView view)
        {
            if (view == null) return;
            NetworkViewID id = view.id;
            RemoveRPCs(id);
            bufferedInstantiates.RemoveAll(m => m.viewID == id);
            if (!id.isUnassigned) Send(new PeerMessage { kind = PeerMessage.Kind.Destroy, sender = localPlayer, viewID = id, group = view.group, timeInMillis = timeInMillis });
            if (view.instantiator?.destroyer != null) view.instantiator.destroyer(view);
            else UnityEngine.Object.Destroy(view.gameObject);
        }

        public static void DestroyPlayerObjects(NetworkPlayer playerTarget)
        {
            foreach (NetworkView v in networkViews.Where(v => v.owner == playerTarget).ToList()) Destroy(v);
        }

        public static void RemoveInstantiatesInGroup(NetworkGroup group) { bufferedInstantiates.RemoveAll(m => m.group == group); }

        // Messages --------------------------------------------------------------------------------------------------------

        // The one place where traffic leaves this peer: a client's to the server, the server's to the clients it reaches.
        internal static void Send(PeerMessage msg)
        {
            if (peer == NetworkPeerType.Client) Write(serverLink, msg);
            else if (isServer) foreach (NetworkPlayer p in connected.ToList()) if (Reaches(msg, p)) Write(links[p], msg);
        }

        // Sends a uLink_On... message to every active object, as uLink does.
        internal static void Broadcast(string message, object arg)
        {
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
