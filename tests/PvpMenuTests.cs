using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A PVP match: the race server runs as its own process (the host with +RACESERVER) against the lobby and API of
    // the server stand-in in this process; the signed-in player is matched (AI racers fill the room) and connects to
    // the race server over loopback, as MatchMenuLogic does.
    [Collection("Engine")]
    public class PvpMenuTests
    {
        [Fact]
        public void PlayerIsMatchedAndJoinsTheRaceServer()
        {
            using (var lobby = new Lobby())
            using (var race = new RaceServer(lobby.Server))
            {
                SparkSingleton<LobbyClient>.Instance.lobbyPort = lobby.Server.LobbyPort;
                var listener = RMDEMO_Client.Instance.GetComponent<LobbyClientListener>();
                AccountWaitInfo[] matched = null, racers = null;
                listener.onRoomPlayerChange = infos => matched = infos;
                listener.onStartMatch = (server, id) =>
                    RMDEMO_Client.Instance.ConnectServer(server, string.Empty, new object[] { UserData.Instance.GetCurrentHeroView(), id });
                RMDEMO_Client.Instance.onConnectToServer = (infos, progress) =>
                {
                    // the map scene as MatchMenuLogic loads it (scenes hold no content here): its PVPMap and level
                    racers = infos;
                    new GameObject("PVPMap").AddComponent<PVPMap>().m_level = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Server/Level/PVP_Forest"));
                    progress(1f);
                };
                PVPPrepareMenu.selectedPVPType = 0;
                RMDEMO_Client.Instance.StartPVPRace();

                Assert.True(Lobby.Until(() => racers != null, 3000), "not connected; race server: " + race.Output);
                Assert.Equal(GameServer.Server.RoomSize, matched.Length);
                Assert.Equal(UserData.Instance.id, racers.Single(r => !r.isAI).id);
                Assert.Equal(GameServer.Server.RoomSize - 1, racers.Count(r => r.isAI));
                Assert.Equal(RMDEMO_Client.ConnectStatus.ClientReady, RMDEMO_Client.Instance.PVPConnectStatus);
                Assert.False(RMDEMO_Client.Instance.networkView.viewID.isUnassigned);

                Assert.True(Lobby.Until(() => UnityEngine.Object.FindObjectsOfType<HeroInit>().Length == GameServer.Server.RoomSize, 3000),
                    "no heroes; race server: " + race.Output);
                // the race server holds the same heroes (host's "views"), and the race starts
                race.Input("views");
                foreach (HeroInit hero in UnityEngine.Object.FindObjectsOfType<HeroInit>())
                    Assert.True(Lobby.Until(() => race.Output.Contains("(ViewID " + hero.networkView.viewID.id + ","), 500), race.Output);
                Assert.Single(UnityEngine.Object.FindObjectsOfType<HeroInit>(), h => h.networkView.isOwner);
                Assert.True(Lobby.Until(() => RMDEMO_Client.Instance.PVPConnectStatus == RMDEMO_Client.ConnectStatus.StartGame, 3000));
            }
        }

        [Fact]
        public void RaceServerThatDoesNotAnswerShowsTheFailure()
        {
            using (var lobby = new Lobby())
            {
                uLink.Network.config.handshakeRetriesMaxCount = 1;
                RMDEMO_Client.Instance.ConnectServer(new IPEndPoint(IPAddress.Loopback, RaceServer.FreePort()), string.Empty, "hero", 1u);
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(t => t == "无法连接上赛道") != null, 1500));
            }
        }

        // the race server as a process of its own; Dispose ends it
        private sealed class RaceServer : IDisposable
        {
            private readonly Process process;
            private readonly List<string> lines = new List<string>();

            public RaceServer(GameServer.Server server)
            {
                string bin = AppContext.BaseDirectory.TrimEnd('/');
                string host = Path.GetFullPath(Path.Combine(bin, "../../../../host/bin", Path.GetFileName(Path.GetDirectoryName(bin)),
                    Path.GetFileName(bin), "Host.dll"));
                var start = new ProcessStartInfo("dotnet")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(host),
                };
                foreach (string arg in new[] { host, "+RACESERVER", "+LVNAME:PVP_Forest", "+HOST:127.0.0.1", "+PORT:" + FreePort(),
                    "+LOBBYHOST:127.0.0.1", "+LOBBYPORT:" + server.LobbyPort, "+APIPATH:" + server.ApiUrl })
                {
                    start.ArgumentList.Add(arg);
                }
                process = Process.Start(start);
                process.OutputDataReceived += (sender, e) => { lock (lines) lines.Add(e.Data); };
                process.BeginOutputReadLine();
                if (!Lobby.Until(() => Output.Contains("Lobby connected"), 3000))
                {
                    Dispose();
                    Assert.Fail("race server did not start: " + Output);
                }
            }

            public string Output
            {
                get { lock (lines) return string.Join("\n", lines); }
            }

            public void Input(string line)
            {
                process.StandardInput.WriteLine(line);
            }

            public static int FreePort()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                return port;
            }

            public void Dispose()
            {
                process.Kill();
                process.WaitForExit(5000);
                process.Dispose();
            }
        }
    }
}
