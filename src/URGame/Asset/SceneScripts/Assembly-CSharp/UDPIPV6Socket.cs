using System;
using System.Net;
using System.Net.Sockets;
using uLink;

public class UDPIPV6Socket : NetworkSocket
    {
        /// <summary>
        /// A template for ReceiveFrom. Only a local copy of the reference is passed by ref, so this
        /// field is never reassigned.
        /// </summary>
        private readonly IPEndPoint endPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
        private readonly Socket _socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.Udp);

        public UDPIPV6Socket()
        {
            // Each option sits in its own try, so one unsupported option does not stop the rest
            // from being applied.
            try
            {
                // Non-blocking: ReceiveFrom throws a SocketException instead of waiting when no
                // datagram is pending.
                _socket.Blocking = false;
            }
            catch (Exception) { }

            try
            {
                _socket.ExclusiveAddressUse = true;
            }
            catch (Exception) { }

            try
            {
                _socket.EnableBroadcast = true;
            }
            catch (Exception) { }

            try
            {
                _socket.Ttl = 255;
            }
            catch (Exception) { }

            // Applied last, after the socket options above.
            staticMethod(_socket);
        }

        static void staticMethod(Socket sock)
        {
            // On non-Unix platforms, issues an IOControl with a one-byte zero input. Any exception
            // is swallowed.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                try
                {
                    byte[] inValue = new byte[] { 0 };
                    sock.IOControl(-671088628, inValue, null);
                }
                catch { }
            }
        }

        // User code
        public override void Bind(NetworkEndPoint listenEndPoint)
        {
            _socket.Bind(listenEndPoint);
        }

        // User code
        public override void Close(int timeout)
        {
            _socket.Close(timeout);
        }

        // User code
        public override int ReceivePacket(byte[] buffer, int offset, int size, out NetworkEndPoint sourceEndPoint, out double localTimeRecv)
        {
            EndPoint remoteEP = endPoint;
            // ReceiveFrom fills remoteEP with the sender, which is then cast to a uLink endpoint.
            int receivedBytes = _socket.ReceiveFrom(buffer, offset, size, SocketFlags.None, ref remoteEP);
            sourceEndPoint = (NetworkEndPoint)remoteEP;
            // The receive is stamped with uLink's local clock.
            localTimeRecv = NetworkTime.localTime;

            // Return the actual size of the received data
            return receivedBytes;
        }

        // User code
        public override int SendPacket(byte[] buffer, int offset, int size, NetworkEndPoint targetEndPoint)
        {
            // Returns the number of bytes sent.
            return _socket.SendTo(buffer, offset, size, SocketFlags.None, targetEndPoint);
        }

        /// <summary>
        /// Bytes waiting to be read, as the socket reports them.
        /// </summary>
        public override int availableData { get { return _socket.Available; } }
        public override NetworkEndPoint listenEndPoint { get { return (NetworkEndPoint)_socket.LocalEndPoint; } }
        public override int receiveBufferSize { get { return _socket.ReceiveBufferSize; } set { _socket.ReceiveBufferSize = value; } }
        public override int sendBufferSize { get { return _socket.SendBufferSize; } set { _socket.SendBufferSize = value; } }
    }
