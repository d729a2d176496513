// Stand-in for the TCP social server (URTCPClient). A frame, both ways: 0x20, cmd, body length (ushort, little-endian),
// rpcId, body (protobuf, numbered by the game's Serializer). An answer carries the request's cmd and rpcId; a push has
// rpcId 0. The heartbeat (7) and the logs (200, 201) get no answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private const byte CMD_LOGIN = 1;
        private const byte CMD_GETALLFRIENDS = 2;
        private const byte CMD_ADDFRIEND = 3;
        private const byte CMD_AcceptFriend = 4;
        private const byte CMD_RemoveFriend = 5;
        private const byte CMD_HEARTBEAT = 7;
        private const byte CMD_GetAllMails = 8;
        private const byte CMD_GetNewMails = 9;
        private const byte CMD_SendHeart = 10;
        private const byte CMD_ChargeResult = 12;
        private const byte CMD_Log = 200;
        private const byte CMD_UserLog = 201;

        // FriendRelation.relation: asked by this player, asked by the other one, friends
        private const byte RelationAsked = 5;
        private const byte RelationAskedBy = 0;
        private const byte RelationFriend = 1;

        private static readonly Serializer serializer = new Serializer();
        private TcpListener tcp;
        private readonly List<Connection> connections = new List<Connection>();
        private uint lastMailId;

        internal class Connection
        {
            public TcpClient Client;
            public Player Player;

            public void Send(byte cmd, byte rpcId, object message)
            {
                MemoryStream body = new MemoryStream();
                if (message != null)
                {
                    serializer.Serialize(body, message);
                }
                MemoryStream frame = new MemoryStream();
                frame.WriteByte(0x20);
                frame.WriteByte(cmd);
                frame.Write(BitConverter.GetBytes((ushort)body.Length), 0, 2);
                frame.WriteByte(rpcId);
                body.WriteTo(frame);
                lock (this)
                {
                    Client.GetStream().Write(frame.GetBuffer(), 0, (int)frame.Length);
                }
            }
        }

        private void StartSocial(int port)
        {
            tcp = new TcpListener(IPAddress.Loopback, port);
            tcp.Start();
            TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer TCP" }.Start();
        }

        private void StopSocial()
        {
            tcp.Stop();
            lock (sync)
            {
                foreach (Connection connection in connections)
                {
                    connection.Client.Close();
                }
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                Connection connection;
                try
                {
                    connection = new Connection { Client = tcp.AcceptTcpClient() };
                }
                catch (Exception)
                {
                    return; // stopped
                }
                lock (sync)
                {
                    connections.Add(connection);
                }
                new Thread(() => Receive(connection)) { IsBackground = true, Name = "GameServer TCP client" }.Start();
            }
        }

        private void Receive(Connection connection)
        {
            try
            {
                Stream stream = connection.Client.GetStream();
                byte[] header = new byte[5];
                while (ReadFully(stream, header))
                {
                    if (header[0] != 0x20)
                    {
                        Console.WriteLine("[social] not a frame, closing");
                        break;
                    }
                    byte[] body = new byte[BitConverter.ToUInt16(header, 2)];
                    if (!ReadFully(stream, body))
                    {
                        break;
                    }
                    lock (sync)
                    {
                        Handle(connection, header[1], header[4], body);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // the connection is gone
            }
            finally
            {
                lock (sync)
                {
                    connections.Remove(connection);
                    if (connection.Player != null && connection.Player.Connection == connection)
                    {
                        connection.Player.Connection = null;
                    }
                }
                connection.Client.Close();
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static T Read<T>(byte[] body)
        {
            return (T)serializer.Deserialize(new MemoryStream(body), null, typeof(T));
        }

        // a push to the player, if connected
        private void Push(Player player, byte cmd, object message)
        {
            try
            {
                if (player.Connection != null)
                {
                    player.Connection.Send(cmd, 0, message);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // that player's connection is gone
            }
        }

        private void Handle(Connection connection, byte cmd, byte rpcId, byte[] body)
        {
            Player me = connection.Player;
            if (cmd == CMD_LOGIN)
            {
                me = PlayerOfToken(Read<LoginPacket>(body).token.ToString());
                if (me != null)
                {
                    connection.Player = me;
                    me.Connection = connection;
                }
                connection.Send(cmd, rpcId, new LoginResultProto { success = me != null });
                return;
            }
            if (me == null)
            {
                Console.WriteLine("[social] command " + cmd + " before login, ignored");
                return;
            }

            switch (cmd)
            {
                case CMD_HEARTBEAT:
                    break;
                case CMD_GETALLFRIENDS:
                    List<FriendRelation> friends = me.Friends.Values.Select(RelationWithData).ToList();
                    connection.Send(cmd, rpcId, new UserFriendList { list = friends });
                    break;
                case CMD_ADDFRIEND:
                    connection.Send(cmd, rpcId, AddFriend(me, Read<AddFriendRequest>(body).Friend));
                    break;
                case CMD_AcceptFriend:
                    connection.Send(cmd, rpcId, AcceptFriend(me, Read<AcceptFriendRequest>(body).friend));
                    break;
                case CMD_RemoveFriend:
                    connection.Send(cmd, rpcId, RemoveFriend(me, Read<RemoveFriendRequest>(body).friend));
                    break;
                case CMD_GetAllMails:
                    connection.Send(cmd, rpcId, me.Mails);
                    break;
                case CMD_SendHeart:
                    connection.Send(cmd, rpcId, SendHeart(me, Read<AddFriendRequest>(body).Friend));
                    break;
                case CMD_Log:
                    Console.WriteLine("[social] log of " + me.Data.id + ": " + Read<CommonResult>(body).Message);
                    break;
                case CMD_UserLog:
                    FriendMessage log = Read<FriendMessage>(body);
                    Console.WriteLine("[social] user log of " + me.Data.id + ": " + log.extra + " " + log.message);
                    break;
                default:
                    Console.WriteLine("[social] unknown command " + cmd);
                    break;
            }
        }

        private FriendRelation RelationWithData(FriendRelation relation)
        {
            relation.data = FriendDataOf(playersById[relation.friend]);
            return relation;
        }

        private static FriendRelation Relate(Player player, uint other, byte relation)
        {
            FriendRelation r;
            if (!player.Friends.TryGetValue(other, out r))
            {
                r = new FriendRelation { friend = other, time = Now() };
                player.Friends[other] = r;
            }
            r.relation = relation;
            return r;
        }

        // the player of that passport (signed in the first time) asks the player of that id to be friends, as from its
        // own connection; answers the asking player's id (for checks that need a second player)
        public uint AskFriend(string passport, uint friend)
        {
            lock (sync)
            {
                Player me = SignIn(passport);
                AddFriend(me, friend);
                return me.Data.id;
            }
        }

        // me asks friend: the request waits on both sides; friend is told
        private CommonResult AddFriend(Player me, uint friend)
        {
            Player other;
            FriendRelation relation;
            if (!playersById.TryGetValue(friend, out other) || other == me)
            {
                return new CommonResult { Success = false, Message = "没有这个玩家" };
            }
            if (me.Friends.TryGetValue(friend, out relation) && relation.relation == RelationFriend)
            {
                return new CommonResult { Success = false, Message = "已经是好友了" };
            }
            Relate(me, friend, RelationAsked);
            Relate(other, me.Data.id, RelationAskedBy);
            Push(other, CMD_ADDFRIEND, FriendDataOf(me));
            return new CommonResult { Success = true };
        }

        // me accepts the request of friend: both are friends; friend is told. Answers the friend's data (none if there
        // was no such request).
        private FriendData AcceptFriend(Player me, uint friend)
        {
            FriendRelation relation;
            if (!me.Friends.TryGetValue(friend, out relation) || relation.relation != RelationAskedBy)
            {
                return null;
            }
            Player other = playersById[friend];
            Relate(me, friend, RelationFriend);
            Relate(other, me.Data.id, RelationFriend);
            Push(other, CMD_AcceptFriend, FriendDataOf(me));
            return FriendDataOf(other);
        }

        // me ends the friendship (or request) with friend; friend is told
        private CommonResult RemoveFriend(Player me, uint friend)
        {
            if (!me.Friends.Remove(friend))
            {
                return new CommonResult { Success = false, Message = "不是好友" };
            }
            Player other = playersById[friend];
            other.Friends.Remove(me.Data.id);
            Push(other, CMD_RemoveFriend, new RemoveFriendRequest { friend = friend, owner = me.Data.id });
            return new CommonResult { Success = true };
        }

        // me sends friend a heart, once a day: a mail of one friend hp (item 10008, MailData.MailType.Hp); friend is told
        private CommonResult SendHeart(Player me, uint friend)
        {
            FriendRelation relation;
            if (!me.Friends.TryGetValue(friend, out relation) || relation.relation != RelationFriend)
            {
                return new CommonResult { Success = false, Message = "不是好友" };
            }
            if (Now() < relation.last_send)
            {
                return new CommonResult { Success = false, Message = "今天已经送过体力了" };
            }
            relation.last_send = (int)new DateTimeOffset(DateTime.Today.AddDays(1)).ToUnixTimeSeconds(); // next: tomorrow
            MailListData mail = new MailListData
            {
                id = ++lastMailId,
                type = (byte)MailData.MailType.Hp,
                sender = me.Data.id,
                name = me.Data.name,
                time = Now(),
                items = new List<int> { 10008, 1 },
            };
            Player other = playersById[friend];
            other.Mails.Add(mail);
            Push(other, CMD_GetNewMails, new List<MailListData> { mail });
            return new CommonResult { Success = true };
        }
    }
}
