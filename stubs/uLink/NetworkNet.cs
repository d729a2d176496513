// Stands in for uLink's connections: a server listens on its port (loopback TCP), a client dials it and sends its login
// data; the server's uLink_OnPlayerApproval approves (the approval data goes back, read by the client in
// uLink_OnConnectedToServer) or denies (the client's uLink_OnFailedToConnect gets the error). Then RPCs, instantiations
// and destroys pass: a client's go to the server, which runs what reaches it and relays the rest to the clients the RPC
// mode names. What arrives is taken at each frame (Pump).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace uLink
{
    public static partial class Network
    {
        static TcpListener listener;
        static volatile WireConnection serverLink;
        static int lastPlayerID;
        static readonly Dictionary<NetworkPlayer, WireConnection> links = new Dictionary<NetworkPlayer, WireConnection>();
        static readonly List<WireConnection> pending = new List<WireConnection>();
        static readonly ConcurrentQueue<WireConnection> accepted = new ConcurrentQueue<WireConnection>();

        static void Listen(int port)
        {
            // Listens over TCP on the loopback address only, so only clients on the same machine
            // can connect, unlike uLink's UDP transport.
            var l = listener = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            new Thread(() =>
            {
                try { while (true) accepted.Enqueue(new WireConnection(l.AcceptTcpClient())); }
                catch (Exception) { }
            }) { IsBackground = true, Name = "uLink listener" }.Start();
        }

        static void Dial(string host, int port, byte[] login)
        {
            new Thread(() =>
            {
                WireConnection link = WireConnection.Connect(host, port);
                if (link == null) return;   // nobody listens: the handshake times out
                link.Send("connect", login);
                serverLink = link;
            }) { IsBackground = true, Name = "uLink connect" }.Start();
        }

        static void CloseLinks()
        {
            listener?.Stop();
            listener = null;
            serverLink?.Close();
            serverLink = null;
            foreach (WireConnection link in links.Values.Concat(pending)) { link.Send("close"); link.Close(); }
            links.Clear();
            pending.Clear();
            while (accepted.TryDequeue(out WireConnection link)) link.Close();
        }

        // The server ends one client's connection (telling it first when asked to).
        static void Drop(NetworkPlayer player, bool tell)
        {
            if (!links.TryGetValue(player, out WireConnection link)) return;
            links.Remove(player);
            if (tell) link.Send("close");
            link.Close();
        }

        static void Write(WireConnection link, PeerMessage msg)
        {
            if (link == null) return;
            switch (msg.kind)
            {
                case PeerMessage.Kind.RPC:
                    link.Send("rpc", new object[] { msg.viewID, msg.sender.id, msg.name, msg.mode.HasValue ? (int)msg.mode.Value : -1,
                        (msg.targets ?? new NetworkPlayer[0]).Select(t => t.id).ToArray(), msg.timeInMillis, (byte)msg.flags }.Concat(msg.args).ToArray());
                    break;
                case PeerMessage.Kind.Instantiate:
                    link.Send("instantiate", msg.viewID, msg.sender.id, msg.group.id, msg.prefabs, msg.position, msg.rotation, msg.args[0], msg.timeInMillis);
                    break;
                case PeerMessage.Kind.Destroy:
                    link.Send("destroy", msg.viewID);
                    break;
            }
        }

        // Whether a message the server sends or relays reaches this client (the sender has it already).
        static bool Reaches(PeerMessage msg, NetworkPlayer p)
        {
            if (p == msg.sender) return false;
            if (msg.group.id != 0 && (GetGroupFlags(msg.group) & NetworkGroupFlags.AlwaysPlayerJoined) == 0 && !IsPlayerInGroup(p, msg.group)) return false;
            if (msg.kind != PeerMessage.Kind.RPC) return true;
            if (!msg.mode.HasValue) return msg.targets.Contains(p);
            switch (msg.mode.Value)
            {
                case RPCMode.Server: return false;
                case RPCMode.All:
                case RPCMode.Others: return true;
                case RPCMode.Owner: return msg.viewID.owner == p;
                default: return msg.viewID.owner != p;
            }
        }

        // Takes what arrived since the last frame (called by the frame loop).
        internal static void Pump()
        {
            if (isServer)
            {
                while (accepted.TryDequeue(out WireConnection link)) pending.Add(link);
                foreach (WireConnection link in pending.ToList())
                    while (isServer && pending.Contains(link) && link.Received.TryDequeue(out var call)) Approve(link, call.Key, call.Value);
                foreach (var kv in links.ToList())
                    while (isServer && links.ContainsKey(kv.Key) && kv.Value.Received.TryDequeue(out var call)) ServerReceive(kv.Key, call.Key, call.Value);
            }
            WireConnection server = serverLink;
            while (server != null && server == serverLink && server.Received.TryDequeue(out var msg)) ClientReceive(msg.Key, msg.Value);
        }

        /// <summary>
        /// No connection limit is applied here, so a client is approved unless a
        /// uLink_OnPlayerApproval handler denies it, even past the maxConnections given to
        /// InitializeServer.
        /// </summary>
        static void Approve(WireConnection link, string name, object[] args)
        {
            pending.Remove(link);
            if (name != "connect") { link.Close(); return; }
            var player = new NetworkPlayer(++lastPlayerID);
            PlayerState state = GetPlayerState(player);
            state.loginData = new BitStream((byte[])args[0], false);
            var approval = new NetworkPlayerApproval(player, new BitStream((byte[])args[0], false));
            Broadcast("uLink_OnPlayerApproval", approval);
            if (approval.isDenied)
            {
                link.Send("denied", (int)approval.denyReason);
                link.Close();
                players.Remove(player);
                return;
            }
            var data = new BitStream(false);
            foreach (object o in approval.approvalData ?? new object[0]) data.WriteObject(typeof(object), o);
            link.Send("approved", player.id, data.GetDataByteArray(), timeInMillis);
            links[player] = link;
            connected.Add(player);
            foreach (PeerMessage m in bufferedInstantiates.Concat(bufferedRPCs).ToList()) if (Reaches(m, player)) Write(link, m);
            Broadcast("uLink_OnPlayerConnected", player);
        }

        static void ServerReceive(NetworkPlayer from, string name, object[] args)
        {
            if (name == null)
            {
                links.Remove(from);
                if (connected.Remove(from)) Broadcast("uLink_OnPlayerDisconnected", from);
                return;
            }
            if (name != "rpc") return;
            PeerMessage msg = ReadRPC(args);
            msg.sender = from;
            NetworkView view = FindView(msg.viewID);
            bool here = msg.mode.HasValue
                ? msg.mode.Value == RPCMode.Server || msg.mode.Value == RPCMode.All || msg.mode.Value == RPCMode.Others
                    || (msg.mode.Value == RPCMode.Owner ? msg.viewID.owner == localPlayer : msg.mode.Value != RPCMode.Proxy && msg.viewID.owner != localPlayer)
                : msg.targets.Contains(localPlayer);
            if (view != null) msg.group = view.group;
            foreach (NetworkPlayer p in connected.ToList()) if (Reaches(msg, p)) Write(links[p], msg);
            if (here && view != null) Invoke(view, msg.name, msg.args, new NetworkMessageInfo(from, msg.timeInMillis, msg.flags, view));
        }

        static PeerMessage ReadRPC(object[] args)
        {
            return new PeerMessage
            {
                kind = PeerMessage.Kind.RPC, viewID = (NetworkViewID)args[0], sender = new NetworkPlayer((int)args[1]), name = (string)args[2],
                mode = (int)args[3] < 0 ? (RPCMode?)null : (RPCMode)(int)args[3], targets = ((int[])args[4]).Select(i => new NetworkPlayer(i)).ToArray(),
                timeInMillis = (ulong)args[5], flags = (NetworkFlags)(byte)args[6], args = args.Skip(7).ToArray()
            };
        }

        static void ClientReceive(string name, object[] args)
        {
            switch (name)
            {
                case "approved":
                    if (peer != NetworkPeerType.Connecting) return;
                    peer = NetworkPeerType.Client;
                    localPlayer = new NetworkPlayer((int)args[0]);
                    approvalData = new BitStream((byte[])args[1], false);
                    clockOffsetMillis = 0;
                    SetClockOffset((long)(ulong)args[2] - (long)timeInMillis);
                    connected.Add(NetworkPlayer.server);
                    Broadcast("uLink_OnConnectedToServer", GetPlayerState(NetworkPlayer.server).endpoint);
                    break;
                case "denied":
                    serverLink = null;
                    peer = NetworkPeerType.Disconnected;
                    Broadcast("uLink_OnFailedToConnect", (NetworkConnectionError)(int)args[0]);
                    break;
                case "rpc":
                    PeerMessage msg = ReadRPC(args);
                    NetworkView view = FindView(msg.viewID);
                    if (view != null) Invoke(view, msg.name, msg.args, new NetworkMessageInfo(msg.sender, msg.timeInMillis, msg.flags, view));
                    break;
                case "instantiate":
                    var inst = new PeerMessage
                    {
                        kind = PeerMessage.Kind.Instantiate, viewID = (NetworkViewID)args[0], sender = new NetworkPlayer((int)args[1]),
                        group = new NetworkGroup((int)args[2]), prefabs = (string[])args[3], position = (Vector3)args[4],
                        rotation = (Quaternion)args[5], args = new[] { args[6] }, timeInMillis = (ulong)args[7]
                    };
                    string prefabName = inst.prefabs[inst.viewID.owner == localPlayer ? 1 : 0];
                    GameObject prefab = Resources.Load<GameObject>(prefabName);
                    if (prefab == null) Debug.LogError("Network.Instantiate: no prefab '" + prefabName + "'.");
                    else Spawn(prefab, inst, prefabName);
                    break;
                case "destroy":
                    NetworkView gone = FindView((NetworkViewID)args[0]);
                    if (gone != null) UnityEngine.Object.Destroy(gone.gameObject);
                    break;
                case "close":
                    EndConnection(NetworkDisconnection.Disconnected);
                    break;
                case null:
                    if (peer == NetworkPeerType.Connecting) { peer = NetworkPeerType.Disconnected; Broadcast("uLink_OnFailedToConnect", NetworkConnectionError.ConnectionFailed); }
                    else EndConnection(NetworkDisconnection.LostConnection);
                    break;
            }
        }
    }
}
