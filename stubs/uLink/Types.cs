// Stands in for uLink's small value types and enums: NetworkViewID, NetworkPlayer, NetworkGroup, RPCMode, NetworkFlags,
// NetworkPeerType, NetworkMessageInfo, the [RPC] attribute, connection errors, NetworkEndPoint.
using System;
using System.Net;

namespace uLink
{
    public enum NetworkPeerType { Disconnected, Server, Client, Connecting, Disconnecting }

    public enum RPCMode { Server, Others, All, Owner, Proxy, OthersExceptOwner, AllExceptOwner }

    [Flags]
    public enum NetworkFlags : byte
    {
        Normal = 0, Unreliable = 1, Unbuffered = 2, Unencrypted = 4, NoTimestamp = 8, TypeUnsafe = 16, NoCulling = 32
    }

    // Values as Unity's NetworkConnectionError where it has them; ConnectionTimeout (no answer) is 14, the value the
    // game's own failure switch treats as "cannot reach the race server".
    public enum NetworkConnectionError
    {
        NoError = 0, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2, IncorrectParameters = -3,
        EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, ConnectionTimeout = 14, ConnectionFailed = 15,
        AlreadyConnectedToServer = 16, TooManyConnectedPlayers = 18, RSAPublicKeyMismatch = 21, ConnectionBanned = 22,
        InvalidPassword = 23, NATTargetNotConnected = 69, NATTargetConnectionLost = 71, NATPunchthroughFailed = 73,
        ApprovalDenied = 79
    }

    public enum NetworkDisconnection { Disconnected = 0, LostConnection = 1, Timeout = 2 }

    [Flags]
    public enum NetworkGroupFlags { None = 0, HideGameObjects = 1, AlwaysPlayerJoined = 2 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RPCAttribute : Attribute { }

    public struct NetworkViewID : IEquatable<NetworkViewID>
    {
        public static readonly NetworkViewID unassigned = new NetworkViewID();
        internal int value;
        internal NetworkPlayer ownerPlayer;

        internal NetworkViewID(int id, NetworkPlayer owner) { value = id; ownerPlayer = owner; }

        public int id { get { return value; } }
        public NetworkPlayer owner { get { return ownerPlayer; } }
        public bool isUnassigned { get { return value == 0; } }

        public bool Equals(NetworkViewID other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is NetworkViewID v && Equals(v); }
        public override int GetHashCode() { return value; }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.value == b.value; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.value != b.value; }
        public override string ToString() { return value == 0 ? "ViewID unassigned" : "ViewID " + value; }
    }

    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        // Stored shifted by one so that default(NetworkPlayer) is the unassigned player, as uLink's is.
        readonly int stored;

        public static readonly NetworkPlayer unassigned = new NetworkPlayer(-1);
        public static readonly NetworkPlayer server = new NetworkPlayer(0);

        public NetworkPlayer(int id) { stored = id + 1; }

        public int id { get { return stored - 1; } }
        public bool isUnassigned { get { return id == -1; } }
        public bool isServer { get { return id == 0; } }

        // The login data a connecting client sent, as the server received it.
        public BitStream loginData { get { return Network.GetPlayerState(this).loginData ?? new BitStream(false); } }

        public void SetLocalData(object data) { Network.GetPlayerState(this).localData = data; }
        public object GetLocalData() { return Network.GetPlayerState(this).localData; }

        public bool Equals(NetworkPlayer other) { return stored == other.stored; }
        public override bool Equals(object obj) { return obj is NetworkPlayer p && Equals(p); }
        public override int GetHashCode() { return stored; }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.stored == b.stored; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.stored != b.stored; }
        public override string ToString() { return isUnassigned ? "unassigned" : isServer ? "server" : id.ToString(); }
    }

    public struct NetworkGroup : IEquatable<NetworkGroup>
    {
        public static readonly NetworkGroup unassigned = new NetworkGroup(0);
        readonly int value;

        public NetworkGroup(int id) { value = id; }
        public int id { get { return value; } }

        public static explicit operator NetworkGroup(int id) { return new NetworkGroup(id); }
        public static explicit operator int(NetworkGroup g) { return g.value; }
        public bool Equals(NetworkGroup other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is NetworkGroup g && Equals(g); }
        public override int GetHashCode() { return value; }
        public static bool operator ==(NetworkGroup a, NetworkGroup b) { return a.value == b.value; }
        public static bool operator !=(NetworkGroup a, NetworkGroup b) { return a.value != b.value; }
        public override string ToString() { return "Group " + value; }
    }

    public class NetworkEndPoint : IPEndPoint
    {
        public NetworkEndPoint(IPAddress address, int port) : base(address, port) { }
        public NetworkEndPoint(string host, int port) : base(Resolve(host), port) { }
        public NetworkEndPoint(IPEndPoint ep) : base(ep.Address, ep.Port) { }

        public static explicit operator string(NetworkEndPoint ep) { return ep?.ToString(); }

        static IPAddress Resolve(string host)
        {
            if (IPAddress.TryParse(host, out IPAddress a)) return a;
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return IPAddress.Loopback;
            try { return Dns.GetHostAddresses(host)[0]; } catch { return IPAddress.None; }
        }
    }

    public class NetworkMessageInfo
    {
        public readonly NetworkPlayer sender;
        public readonly NetworkFlags flags;
        public readonly NetworkView networkView;

        /// <summary>
        /// The timestamp argument is dropped, so an info built here carries no timestamp, unlike
        /// uLink's NetworkMessageInfo, which keeps the time the message was sent.
        /// </summary>
        public NetworkMessageInfo(NetworkPlayer sender, ulong localTimestampInMillis, NetworkFlags flags, NetworkView networkView)
        {
            this.sender = sender;
            this.flags = flags;
            this.networkView = networkView;
        }
    }
}
