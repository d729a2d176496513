// Not uLink API: how the stand-ins' peers (uLink, uLobby, the lobby in the server stand-in) reach each other between
// processes. One loopback TCP connection carries framed calls, each a name and its arguments; an argument goes as its
// type's name and its value written by BitStream (so types with a BitStreamCodec use it). A reader thread queues what
// arrives; the peer takes it on its own thread. A null name in the queue means the connection ended.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace uLink
{
    public sealed class WireConnection
    {
        readonly TcpClient client;
        readonly Stream stream;
        readonly object sendLock = new object();

        public readonly ConcurrentQueue<KeyValuePair<string, object[]>> Received = new ConcurrentQueue<KeyValuePair<string, object[]>>();
        // set when the reader thread queues a call (for a peer that waits on its own thread)
        public readonly AutoResetEvent Arrived = new AutoResetEvent(false);
        public object Tag;

        public WireConnection(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
            new Thread(ReadLoop) { IsBackground = true, Name = "uLink wire" }.Start();
        }

        // Connects to host:port (blocking); null when nobody listens there.
        public static WireConnection Connect(string host, int port)
        {
            var client = new TcpClient();
            try
            {
                client.Connect(host, port);
                return new WireConnection(client);
            }
            catch (SocketException)
            {
                client.Dispose();
                return null;
            }
        }

        public void Send(string name, params object[] args)
        {
            var bs = new BitStream(false);
            bs.Write(name);
            bs.Write(args.Length);
            foreach (object arg in args)
            {
                bs.Write(arg == null ? null : arg.GetType().AssemblyQualifiedName);
                if (arg != null) bs.WriteObject(arg.GetType(), arg);
            }
            byte[] body = bs.GetDataByteArray();
            lock (sendLock)
            {
                try
                {
                    stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
                    stream.Write(body, 0, body.Length);
                }
                catch (Exception) { Close(); }
            }
        }

        public void Close()
        {
            try { client.Close(); } catch (Exception) { }
        }

        void ReadLoop()
        {
            try
            {
                while (true)
                {
                    byte[] body = ReadExactly(BitConverter.ToInt32(ReadExactly(4), 0));
                    var bs = new BitStream(body, false);
                    string name = bs.Read<string>();
                    var args = new object[bs.Read<int>()];
                    for (int i = 0; i < args.Length; i++)
                    {
                        string type = bs.Read<string>();
                        if (type != null) args[i] = bs.ReadObject(Type.GetType(type, true));
                    }
                    Received.Enqueue(new KeyValuePair<string, object[]>(name, args));
                    Arrived.Set();
                }
            }
            catch (Exception) { }
            Close();
            Received.Enqueue(new KeyValuePair<string, object[]>(null, null));
            Arrived.Set();
        }

        byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }
    }
}
