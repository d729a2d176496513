// Stand-in for the lobby (uLobby's server side, which the game does not hold), on a loopback TCP port of its own,
// reached by the uLobby stand-in (Lobby.ConnectAsClient / ConnectAsServer). Clients log in with "<id>|<token>" (the
// game's session token) and join a room of their race type (LobbyClient.joinRoom); race servers register
// (ServerRegistry.AddServer, the level name as the server's name). A room is full at RoomSize racers; when it is not
// full two seconds after its first player joined, AI racers fill it. Then a registered server with a free slot prepares
// the match (SparkServer.PrepareMatch) and, once it answers OnServerReady(1), the players get StartMatch(host, port,
// level).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using uLink;
using uLobbyClient;

namespace GameServer
{
    public partial class Server
    {
        public const int RoomSize = 4;
        public int LobbyPort { get; private set; }

        private class LobbyPeer
        {
            public WireConnection Link;
            public bool IsRaceServer;
            public Player Player;
            public Room Room;
            // a race server's
            public string Host;
            public int Port;
            public string Level;
            public int FreeSlots;
        }

        private class Room
        {
            public byte Id;
            public int PvpType;
            public readonly List<LobbyPeer> Humans = new List<LobbyPeer>();
            public readonly List<AccountWaitInfo> Racers = new List<AccountWaitInfo>();
            public LobbyPeer RaceServer;
            public bool Started;
            // fills the room with AI racers two seconds after its first player joined
            public Timer Wait;
        }

        private TcpListener lobbyListener;
        private readonly List<LobbyPeer> raceServers = new List<LobbyPeer>();
        private readonly List<Room> rooms = new List<Room>();
        private byte lastRoomId;
        private uint lastAIId = 900000;

        private void StartLobby(int port)
        {
            BitStreamCodec.AddAndMakeArray<AccountWaitInfo>(AccountWaitInfo.ReadMyClass, AccountWaitInfo.WriteMyClass);
            lobbyListener = new TcpListener(IPAddress.Loopback, port);
            lobbyListener.Start();
            LobbyPort = ((IPEndPoint)lobbyListener.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        LobbyPeer peer = new LobbyPeer { Link = new WireConnection(lobbyListener.AcceptTcpClient()) };
                        new Thread(() => LobbyLoop(peer)) { IsBackground = true, Name = "GameServer lobby peer" }.Start();
                    }
                }
                catch (Exception)
                {
                    // stopped
                }
            }) { IsBackground = true, Name = "GameServer lobby" }.Start();
        }

        private void LobbyLoop(LobbyPeer peer)
        {
            while (true)
            {
                KeyValuePair<string, object[]> call;
                if (!peer.Link.Received.TryDequeue(out call))
                {
                    peer.Link.Arrived.WaitOne(500);
                    continue;
                }
                lock (sync)
                {
                    try
                    {
                        LobbyCall(peer, call.Key, call.Value);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[lobby] " + call.Key + ": " + e.Message);
                    }
                }
                if (call.Key == null)
                {
                    return;
                }
            }
        }

        private void LobbyCall(LobbyPeer peer, string name, object[] args)
        {
            Console.WriteLine("[lobby] " + (name ?? "(left)") + (peer.Player != null ? " from " + peer.Player.Data.id : ""));
            switch (name)
            {
                // the connection ended: a player leaves its room while it waits, a race server leaves the list
                case null:
                    raceServers.Remove(peer);
                    if (peer.Room != null && !peer.Room.Started)
                    {
                        peer.Room.Humans.Remove(peer);
                        peer.Room.Racers.RemoveAll(r => r.id == peer.Player.Data.id);
                    }
                    break;
                // AccountManager.LogIn ("<id>|<token>", password): the token must be the session of that id
                case "LogIn":
                    string[] parts = ((string)args[0]).Split('|');
                    Player player = parts.Length == 2 ? PlayerOfToken(parts[1]) : null;
                    if (player == null || player.Data.id.ToString() != parts[0])
                    {
                        peer.Link.Send("LogInFailed", args[0], (int)AccountError.InvalidName);
                        break;
                    }
                    peer.Player = player;
                    peer.Link.Send("LoggedIn", parts[0], player.Data.name);
                    break;
                // ServerRegistry.AddServer (host, port, maxPlayers, name = level, type)
                case "AddServer":
                    peer.IsRaceServer = true;
                    peer.Host = (string)args[0];
                    peer.Port = (int)args[1];
                    peer.FreeSlots = (int)args[2];
                    peer.Level = (string)args[3];
                    raceServers.Add(peer);
                    break;
                case "JoinRoom":
                    JoinRoom(peer, args);
                    break;
                // the race server's answer to PrepareMatch (room id, 1 ready / else not)
                case "OnServerReady":
                    Room room = rooms.FirstOrDefault(r => r.RaceServer == peer && r.Id == Convert.ToByte(args[0]));
                    if (room == null)
                    {
                        break;
                    }
                    rooms.Remove(room);
                    foreach (LobbyPeer human in room.Humans)
                    {
                        if (Convert.ToByte(args[1]) == 1)
                        {
                            human.Link.Send("StartMatch", peer.Host, peer.Port, peer.Level);
                        }
                        else
                        {
                            human.Link.Send("OnServerPrepareError", Convert.ToByte(args[1]));
                        }
                    }
                    if (Convert.ToByte(args[1]) != 1)
                    {
                        peer.FreeSlots++;
                    }
                    break;
                // a race ended on that server
                case "OnServerFreeSlot":
                    peer.FreeSlots++;
                    break;
            }
        }

        // LobbyClient.joinRoom (id, heroCfg, name, token, pvpType, pvpRank, heroLv, petCfg, petLv, buffs, startProp,
        // firstTime, propIds, tail, heroStar, petStar, equips 1-4, level, pvpPoint, bountyMatch, bountyScore, blackMan,
        // ver): a logged-in player joins the open room of that race type, or a new one
        private void JoinRoom(LobbyPeer peer, object[] args)
        {
            if (peer.Player == null || peer.Room != null)
            {
                return;
            }
            int type = Convert.ToInt32(args[4]);
            Room room = rooms.FirstOrDefault(r => !r.Started && r.PvpType == type && r.Racers.Count < RoomSize);
            if (room == null)
            {
                room = new Room { Id = ++lastRoomId, PvpType = type };
                rooms.Add(room);
                room.Wait = new Timer(_ =>
                {
                    lock (sync)
                    {
                        try
                        {
                            StartRoom(room);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("[lobby] start: " + e.Message);
                        }
                    }
                }, null, TimeSpan.FromSeconds(2), Timeout.InfiniteTimeSpan);
            }
            peer.Room = room;
            room.Humans.Add(peer);
            room.Racers.Add(new AccountWaitInfo
            {
                id = Convert.ToUInt32(args[0]), heroCfg = Convert.ToUInt16(args[1]), name = (string)args[2], pvpType = (byte)type,
                pvpRank = Convert.ToByte(args[5]), heroLv = Convert.ToUInt16(args[6]), petCfg = Convert.ToUInt16(args[7]),
                petLv = Convert.ToUInt16(args[8]), buffs = (int[])args[9], startProp = Convert.ToInt32(args[10]), battleProps = (int[])args[12],
                tail = Convert.ToInt32(args[13]), heroStar = Convert.ToByte(args[14]), petStar = Convert.ToByte(args[15]),
                equip1 = (ushort[])args[16], equip2 = (ushort[])args[17], equip3 = (ushort[])args[18], equip4 = (ushort[])args[19],
                SpwanIndex = room.Racers.Count,
            });
            peer.Link.Send("OnJoinedRoom", true, raceServers.Select(s => s.Level).Distinct().ToArray());
            TellRoom(room, "OnRoomPlayerChange", false, room.Racers.ToArray());
            if (room.Racers.Count == RoomSize)
            {
                StartRoom(room);
            }
        }

        // a full room, or one that waited long enough: AI racers as the first player's hero fill it, a race server
        // prepares the match
        private void StartRoom(Room room)
        {
            if (room.Started || room.Humans.Count == 0)
            {
                rooms.Remove(room);
                return;
            }
            room.Started = true;
            AccountWaitInfo first = room.Racers[0];
            while (room.Racers.Count < RoomSize)
            {
                room.Racers.Add(new AccountWaitInfo
                {
                    id = ++lastAIId, name = "AI" + room.Racers.Count, isAI = true, heroCfg = first.heroCfg, heroLv = first.heroLv,
                    petCfg = first.petCfg, petLv = first.petLv, pvpType = first.pvpType, buffs = new int[0], battleProps = new int[0],
                    equip1 = new ushort[8], equip2 = new ushort[8], equip3 = new ushort[8], equip4 = new ushort[8],
                    SpwanIndex = room.Racers.Count,
                });
            }
            if (room.PvpType == PVPType.BlackManFind)
            {
                // a black-man race: the racers in the order they joined run from the spawn points 3 to 5, the last
                // one is the black man behind them on point 1
                for (int i = 0; i < RoomSize; i++)
                {
                    room.Racers[i].isBalckMan = i == RoomSize - 1;
                    room.Racers[i].SpwanIndex = i == RoomSize - 1 ? 1 : i + 3;
                }
            }
            TellRoom(room, "OnRoomPlayerChange", false, room.Racers.ToArray());
            TellRoom(room, "allPlayerJoinRoom");
            room.RaceServer = raceServers.FirstOrDefault(s => s.FreeSlots > 0);
            if (room.RaceServer == null)
            {
                rooms.Remove(room);
                TellRoom(room, "OnServerPrepareError", (byte)1);
                return;
            }
            room.RaceServer.FreeSlots--;
            room.RaceServer.Link.Send("PrepareMatch", room.Id, room.PvpType, room.Racers.ToArray());
        }

        private static void TellRoom(Room room, string name, params object[] args)
        {
            foreach (LobbyPeer human in room.Humans)
            {
                human.Link.Send(name, args);
            }
        }
    }
}
