// Stands in for Unity's UNet low-level messaging (UnityEngine.Networking): NetworkClient, NetworkServer, NetworkManager,
// NetworkConnection, NetworkMessage/NetworkMessageDelegate, MessageBase, NetworkWriter/NetworkReader and MsgType.
// A server listens on a loopback TCP port, a client connects to it (uLink's Wire.cs carries the messages); a client
// that reaches nobody gets MsgType.Disconnect on a later frame. Outgoing messages pass NetworkConnection.Send, the one
// place where a message leaves the peer; what arrives is taken at each frame (NetworkServer.Pump).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using uLink;

namespace UnityEngine.Networking
{
    public static class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) { }
        public virtual void Serialize(NetworkWriter writer) { }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream, Encoding.UTF8); }

        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }

        public void Write(float v) { writer.Write(v); }
        public void Write(double v) { writer.Write(v); }

        // UNet's packed form: 7 bits a byte, high bit set while more bytes follow.
        public void WritePackedUInt32(uint v) { WritePackedUInt64(v); }
        public void WritePackedUInt64(ulong v)
        {
            do
            {
                byte b = (byte)(v & 0x7F);
                v >>= 7;
                writer.Write(v != 0 ? (byte)(b | 0x80) : b);
            } while (v != 0);
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer ?? new byte[0]), Encoding.UTF8); }

        public float ReadSingle() { return reader.ReadSingle(); }
        public double ReadDouble() { return reader.ReadDouble(); }

        public uint ReadPackedUInt32() { return (uint)ReadPackedUInt64(); }
        public ulong ReadPackedUInt64()
        {
            ulong v = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = reader.ReadByte();
                v |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return v;
            }
        }
    }

    public class NetworkConnection
    {
        static int lastId;
        readonly Dictionary<short, NetworkMessageDelegate> handlers;

        public int connectionId;
        public string address;
        public bool isConnected { get; internal set; }

        public NetworkConnection() : this(null) { }
        internal NetworkConnection(Dictionary<short, NetworkMessageDelegate> handlers)
        {
            this.handlers = handlers ?? new Dictionary<short, NetworkMessageDelegate>();
            connectionId = ++lastId;
        }

        internal WireConnection link;

        public virtual bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected || link == null) return false;
            var w = new NetworkWriter();
            msg.Serialize(w);
            link.Send("msg", msgType, w.ToArray());
            return true;
        }

        public virtual void Disconnect() { isConnected = false; link?.Close(); }

        // Takes what arrived on this connection; false once it ended (its Disconnect handler called).
        internal bool Pump()
        {
            while (link != null && link.Received.TryDequeue(out var call))
            {
                if (call.Key == null)
                {
                    isConnected = false;
                    link = null;
                    InvokeHandler(MsgType.Disconnect, new byte[0]);
                    return false;
                }
                if (isConnected) InvokeHandler((short)call.Value[0], (byte[])call.Value[1]);
            }
            return true;
        }

        // Hands a message that reached this connection to the handler registered for its type.
        internal bool InvokeHandler(short msgType, byte[] data)
        {
            if (!handlers.TryGetValue(msgType, out NetworkMessageDelegate handler) || handler == null) return false;
            handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(data) });
            return true;
        }

        public override string ToString() { return "connection(" + connectionId + ") " + address; }
    }

    public class NetworkClient
    {
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        NetworkConnection conn;
        bool connecting;
        volatile WireConnection dialed;
        internal static readonly List<NetworkClient> clients = new List<NetworkClient>();

        public bool isConnected { get { return conn != null && conn.isConnected; } }
        public string serverIp { get; private set; } = "";
        public int serverPort { get; private set; }

        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            conn = new NetworkConnection(handlers) { address = serverIp + ":" + serverPort };
            connecting = true;
            if (!clients.Contains(this)) clients.Add(this);
            new System.Threading.Thread(() => dialed = WireConnection.Connect(serverIp, serverPort)) { IsBackground = true }.Start();
            // Nobody answers: UNet reports the failed attempt as a Disconnect on a later frame.
            Engine.Schedule(Time.time + 1f, () =>
            {
                if (!connecting) return;
                connecting = false;
                conn.InvokeHandler(MsgType.Disconnect, new byte[0]);
            });
        }

        public void Connect(EndPoint endPoint)
        {
            var ip = endPoint as IPEndPoint;
            if (ip == null) throw new ArgumentException("NetworkClient.Connect needs an IPEndPoint.");
            Connect(ip.Address.ToString(), ip.Port);
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

        public bool Send(short msgType, MessageBase msg) { return conn != null && conn.Send(msgType, msg); }

        public void Disconnect()
        {
            connecting = false;
            clients.Remove(this);
            if (conn != null && conn.isConnected) conn.Disconnect();
        }

        internal void Pump()
        {
            WireConnection made = dialed;
            if (made != null)
            {
                dialed = null;
                if (!connecting) { made.Close(); return; }
                connecting = false;
                conn.link = made;
                conn.isConnected = true;
                conn.InvokeHandler(MsgType.Connect, new byte[0]);
            }
            if (conn != null && !conn.Pump()) clients.Remove(this);
        }
    }

    public static class NetworkServer
    {
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        static TcpListener listener;
        static readonly ConcurrentQueue<TcpClient> accepted = new ConcurrentQueue<TcpClient>();

        public static int maxConnections { get; set; } = 4;

        public static bool Listen(int serverPort) { return Listen("0.0.0.0", serverPort); }

        public static bool Listen(string ipAddress, int serverPort)
        {
            if (serverPort < 0 || serverPort > 65535) return false;
            // Binds to loopback whatever ipAddress says, so only peers on the same machine can
            // connect; Unity's Listen binds the given address, all interfaces for the port-only
            // overload.
            var l = new TcpListener(IPAddress.Loopback, serverPort);
            try { l.Start(); }
            catch (SocketException) { return false; }
            listener = l;
            new System.Threading.Thread(() =>
            {
                try { while (true) accepted.Enqueue(l.AcceptTcpClient()); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return true;
        }

        // Takes what arrived since the last frame, on the server and the clients (called by the frame loop).
        internal static void Pump()
        {
            while (accepted.TryDequeue(out TcpClient client))
            {
                var c = new NetworkConnection(handlers) { link = new WireConnection(client), isConnected = true, address = client.Client.RemoteEndPoint.ToString() };
                conns.Add(c);
                c.InvokeHandler(MsgType.Connect, new byte[0]);
            }
            foreach (NetworkConnection c in conns.ToList()) if (!c.Pump()) conns.Remove(c);
            foreach (NetworkClient client in NetworkClient.clients.ToList()) client.Pump();
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public static void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

        public static void Shutdown()
        {
            foreach (NetworkConnection c in conns.ToArray()) c.Disconnect();
            conns.Clear();
            listener?.Stop();
            listener = null;
            // Also drops every NetworkClient from the per-frame pump, so clients in the same
            // process stop receiving; Unity's NetworkServer.Shutdown leaves NetworkClient
            // instances alone.
            NetworkClient.clients.Clear();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public int maxConnections = 4;

        public bool StartServer()
        {
            NetworkServer.maxConnections = maxConnections;
            if (!NetworkServer.Listen(networkPort)) return false;
            NetworkServer.RegisterHandler(MsgType.Connect, msg => OnServerConnect(msg.conn));
            NetworkServer.RegisterHandler(MsgType.Disconnect, msg => OnServerDisconnect(msg.conn));
            OnStartServer();
            return true;
        }

        public virtual void OnStartServer() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        /// <summary>
        /// Only marks the connection as closed; Unity's base NetworkManager.OnServerDisconnect also
        /// destroys the player objects owned by that connection.
        /// </summary>
        public virtual void OnServerDisconnect(NetworkConnection conn) { conn.isConnected = false; }
    }
}
