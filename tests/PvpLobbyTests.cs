using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // PVP from the main menu against the race server as its own process (the host with +RACESERVER): the ladder's
    // prepare menu, the match, the race on the PVP map (placed on its scene's load), the result and the reward.
    [Collection("Engine")]
    public class PvpLobbyTests
    {
        // the race server process; the map scene's content placed on its load: the level as the race server holds it
        static Process StartRaceServer(GameServer.Server server, List<string> lines)
        {
            // The trailing '/' is cut so GetFileName and GetDirectoryName see the last folder and
            // not an empty name.
            string bin = AppContext.BaseDirectory.TrimEnd('/');
            // From tests/bin/<config>/<framework> up four folders and into
            // host/bin/<config>/<framework>, so the host must be built with the same config and
            // framework as the tests.
            string host = Path.GetFullPath(Path.Combine(bin, "../../../../host/bin", Path.GetFileName(Path.GetDirectoryName(bin)),
                Path.GetFileName(bin), "Host.dll"));
            // Output is redirected so the server's lines can be collected and searched.
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(host),
            };
            // The race server gets a free port of its own and is pointed at the test's lobby and
            // API; ArgumentList passes each argument as it is, without quoting.
            foreach (string arg in new[] { host, "+RACESERVER", "+LVNAME:PVP_Forest", "+HOST:127.0.0.1", "+PORT:" + GameServer.Server.FreePort(),
                "+LOBBYHOST:127.0.0.1", "+LOBBYPORT:" + server.LobbyPort, "+APIPATH:" + server.ApiUrl })
            {
                start.ArgumentList.Add(arg);
            }
            Process process = Process.Start(start);
            // Lines come in on another thread; every read and write of the list takes the same
            // lock.
            process.OutputDataReceived += (sender, e) => { lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            // The client's lobby port is set to the test server's before any PVP menu connects.
            SparkSingleton<LobbyClient>.Instance.lobbyPort = server.LobbyPort;
            Action<Scene, LoadSceneMode> place = null;
            place = (scene, mode) =>
            {
                if (scene.name != "PVP_Forest") return;
                SceneManager.sceneLoaded -= place;
                // On the client the map scene gets the same level prefab the race server loads,
                // held by a PVPMap.
                GameObject level = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Server/Level/PVP_Forest"));
                new GameObject("PVPMap").AddComponent<PVPMap>().m_level = level;
            };
            SceneManager.sceneLoaded += place;
            // "Lobby connected" in the output means the race server has registered; anything
            // sooner would lose the match.
            Assert.True(Lobby.Until(() => Output(lines).Contains("Lobby connected"), 3000), "race server did not start: " + Output(lines));
            return process;
        }

        // frames no faster than real time, a lag not made up (the race server takes a client whose clock gains on its
        // own for a cheat), until the condition holds (false after that many seconds)
        static bool RealTime(Func<bool> condition, int seconds)
        {
            var clock = Stopwatch.StartNew();
            // Counting from -Time.time measures game time from this call.
            double behind = -Time.time;
            while (clock.Elapsed.TotalSeconds < seconds && !condition())
            {
                // A lag over 0.1 s is added to behind and never caught up: after a 0.3 s stall,
                // 0.1 s of frames are run quickly and 0.2 s are dropped.
                behind = Math.Max(behind, clock.Elapsed.TotalSeconds - Time.time - 0.1);
                // A frame of 1/60 s runs only while game time is behind the clock; otherwise the
                // loop sleeps, so the client never runs ahead of real time.
                if (Time.time + behind < clock.Elapsed.TotalSeconds) Engine.Frame(1f / 60f);
                else System.Threading.Thread.Sleep(2);
            }
            // Checked once more, so a condition that holds just at the limit still passes.
            return condition();
        }

        // the race server; then from the main menu to the ladder's prepare menu
        static Process StartLadder(Lobby lobby, List<string> lines)
        {
            Process race = StartRaceServer(lobby.Server, lines);
            Lobby.Click("btnLadder");
            Assert.True(Lobby.Until(() => Lobby.Active("EnterPVP") != null));
            Lobby.Click("EnterPVP");
            Assert.True(Lobby.Until(() => Lobby.Menu<PVPPrepareMenu>() != null && Lobby.Active("btnStart") != null), Lobby.Errors());
            return race;
        }

        static string Output(List<string> lines)
        {
            lock (lines) return string.Join("\n", lines);
        }

        static void Stop(Process race)
        {
            // Killed and waited on up to 5 s before disposing, so the next test's server does not
            // meet this one.
            race.Kill();
            race.WaitForExit(5000);
            race.Dispose();
        }

        [Fact]
        public void LadderMatch_FromThePrepareMenuToTheResult_TheRewardInTheRecord()
        {
            var lines = new List<string>();
            using (var lobby = new Lobby())
            {
                Process race = StartLadder(lobby, lines);
                try
                {
                    int gold = lobby.Record.gold;
                    // Record and client both start at 100 points so the change shows as 90.
                    lobby.Record.pvpPoint = UserData.Instance.pvpPoint = 100;
                    Lobby.Click("btnRefreshBuff");
                    // The buff refresh costs 500 gold, taken on the server and the client alike.
                    Assert.True(Lobby.Until(() => UserData.Instance.gold == gold - 500), Lobby.Errors());
                    Assert.Equal(gold - 500, lobby.Record.gold);
                    Assert.True(Lobby.Until(() => Lobby.Active("Buffs/3/mDes").GetComponent<UILabel>().text != ""));
                    Assert.DoesNotContain(Engine.Errors, e => e.Contains("PVPPrepareMenu"));

                    Lobby.Click("btnStart");
                    // The race runs in real time against the race server, so RealTime drives the
                    // frames, not Lobby.Until.
                    Assert.True(RealTime(() => Lobby.Menu<LoadingMenuPVP>() != null, 10), Lobby.Errors() + "\nrace server: " + Output(lines));
                    Assert.True(RealTime(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 60), Lobby.Errors() + "\nrace server: " + Output(lines));
                    Assert.True(RealTime(() => Lobby.Active("point/addPoint") != null, 20), Lobby.Errors() + "\nrace server: " + Output(lines));
                    // the AI racers start ahead and the player finishes last: 10 points off, the ladder's loot
                    Assert.Equal("-10", Lobby.Active("point/addPoint").GetComponent<UILabel>().text);
                    Assert.Equal("90", Lobby.Active("point/pvpPoint").GetComponent<UILabel>().text);
                    Assert.Equal(90, lobby.Record.pvpPoint);
                    // 500 for the refresh, then 200 from the ladder's loot.
                    Assert.Equal(gold - 500 + 200, lobby.Record.gold);
                    Assert.Equal(1, lobby.Record.rankPlayed);
                    Assert.Equal(10, lobby.Record.Items.Single(i => i.itemId == 10004).count);

                    Lobby.Click("GameResultMenu/blackMask");
                    Assert.True(RealTime(() => Lobby.Active("btnConfirm") != null && Lobby.Menu<PVPRankMenuLogic>() != null, 5), Lobby.Errors());
                    // One row for each seat of the room.
                    Assert.Equal(GameServer.Server.RoomSize, Lobby.Active("Grid").transform.childCount);
                    Lobby.Click("btnConfirm");
                    Assert.True(RealTime(() => Lobby.Menu<SeasonTaskMenuLogic>() != null && Lobby.Active("rankPoint") != null, 5), Lobby.Errors());
                }
                finally
                {
                    Stop(race);
                }
            }
        }

        // pause in the race, then quit: the ladder menu comes back and the race server lets the player go
        [Fact]
        public void PauseMenu_QuitsTheRace_BackToTheLadderMenu()
        {
            var lines = new List<string>();
            using (var lobby = new Lobby())
            {
                Process race = StartLadder(lobby, lines);
                try
                {
                    Lobby.Click("btnStart");
                    Assert.True(RealTime(() => RMDEMO_Client.Instance.PVPConnectStatus == RMDEMO_Client.ConnectStatus.StartGame
                        && Lobby.Active("btnPause") != null, 20), Lobby.Errors() + "\nrace server: " + Output(lines));
                    UICamera.Notify(Lobby.Active("btnPause"), "OnPress", true); // the HUD answers presses
                    Assert.True(RealTime(() => Lobby.Menu<PauseMenuLogicPVP>() != null, 5), Lobby.Errors());
                    Lobby.Click("btnQuit");
                    Assert.True(RealTime(() => Lobby.Menu<SeasonTaskMenuLogic>() != null && Lobby.Menu<BattleMenuLogic>() == null
                        && Output(lines).Contains("player 1 disconnected"), 5), Lobby.Errors() + "\nrace server: " + Output(lines));
                    // A race that was quit is not counted as played.
                    Assert.Equal(0, lobby.Record.rankPlayed);
                }
                finally
                {
                    Stop(race);
                }
            }
        }

        // a black-man race (type 6) from the matching menu: the lobby makes the player a runner on spawn point 3 and the
        // last AI the black man on point 1; the race on the race server to the result, the victory coins in the record
        [Fact]
        public void BlackManMatch_FromTheMatchingMenuToTheResult_TheVictoryCoinsInTheRecord()
        {
            var lines = new List<string>();
            using (var lobby = new Lobby())
            {
                Process race = StartRaceServer(lobby.Server, lines);
                try
                {
                    int hp = lobby.Record.hp;
                    // the UltimateGame menu's black-man tab (its btnStart stays clickable while the tab is locked)
                    UltimateMenuTests.Open();
                    Lobby.Click("Tabs/btnUltimate");
                    Lobby.Click("UltimateGameLayer/btnStart");
                    Assert.True(RealTime(() => RMDEMO_Client.Instance.PVPConnectStatus == RMDEMO_Client.ConnectStatus.StartGame, 20),
                        Lobby.Errors() + "\nrace server: " + Output(lines));
                    // Entering a black-man race costs 1 hp.
                    Assert.Equal(hp - 1, lobby.Record.hp);
                    AccountWaitInfo[] racers = ClientBattleManager.Instance.PVPHeroInfo;
                    // Spawn points 1, 3, 4 and 5; point 2 is left empty.
                    Assert.Equal(new[] { 1, 3, 4, 5 }, racers.Select(r => r.SpwanIndex).OrderBy(i => i));
                    Assert.True(racers.Single(r => r.isBalckMan).isAI && racers.Single(r => r.SpwanIndex == 3).id == UserData.Instance.id);
                    Assert.True(RealTime(() => Lobby.Active("GameResultMenu/tip") != null, 90), Lobby.Errors() + "\nrace server: " + Output(lines));
                    Lobby.Click("GameResultMenu/blackMask");
                    Assert.True(RealTime(() => Lobby.Menu<PVPRankMenuLogic>() != null && Lobby.Active("btnConfirm") != null, 5), Lobby.Errors());
                    // the black rows: the black man marked, the player's victory coins as the record has them
                    UIShowRankInfoBlack[] rows = Lobby.Active("Grid").GetComponentsInChildren<UIShowRankInfoBlack>();
                    Assert.Equal(GameServer.Server.RoomSize, rows.Length);
                    Assert.Single(rows, r => r.m_BlackManTag.gameObject.activeSelf);
                    int coins = lobby.Record.Items.Single(i => i.itemId == 10006).count;
                    Assert.True(coins > 0);
                    Assert.Equal(coins, UserData.Instance.Items.Single(i => i.itemId == 10006).count); // as the UltimateGame menu shows them
                    Assert.Contains(rows, r => r.m_playerName.text == UserData.Instance.name && r.m_victoryCoin.text == coins.ToString());
                    Assert.Equal(1, lobby.Record.PvPRecords.Single().black);
                }
                finally
                {
                    Stop(race);
                }
            }
        }

        // a bounty race's entry (the first of the list, type 2) costs its gold as the race is entered
        [Fact]
        public void BountyEntry_PaysTheEntryGold()
        {
            using (var lobby = new Lobby())
            {
                // The bounty entry talks to the lobby only, so no race server is started, only the
                // lobby port is set.
                SparkSingleton<LobbyClient>.Instance.lobbyPort = lobby.Server.LobbyPort;
                int gold = lobby.Record.gold;
                Lobby.Click("btnBounty");
                Assert.True(Lobby.Until(() => Lobby.Active("Grid/Item(Clone)/btnEnter") != null), Lobby.Errors());
                Lobby.Click("Grid/Item(Clone)/btnEnter");
                // Gold is checked on the client first, then in the record.
                Assert.True(Lobby.Until(() => Lobby.Menu<MatchMenuLogic>() != null && UserData.Instance.gold == gold - 200), Lobby.Errors());
                Assert.Equal(gold - 200, lobby.Record.gold);
                Assert.Equal(2, PVPPrepareMenu.selectedPVPType);
            }
        }
    }
}
