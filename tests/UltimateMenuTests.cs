/*
 * Drives the ultimate game menu through the shared Lobby helpers: a test clicks buttons by path,
 * polls with Lobby.Until until a condition holds, and reads UILabel text from active objects. Open
 * is the entry each test uses, and it waits for the rank label and the current menu before
 * anything else is clicked. The first test moves the client clock relative to the first fetched
 * open time and sets it back to the real UTC time at its end. The other tests change the lobby
 * record and UserData together, so the server and the client agree. Being in the Engine
 * collection, these tests run one after another with the other classes in that collection.
 */
using System;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The ultimate (black-man) game's menu from the main menu (btnUltimate): the whole-game tab, the ultimate tab
    // locked below team level 11 and else open by the stand-in's open times, the rank menu's rows, the black task's
    // reward.
    [Collection("Engine")]
    public class UltimateMenuTests
    {
        /// <summary>
        /// Reads the label of the object found at path, so the object must be active and carry a
        /// UILabel.
        /// </summary>
        static string Text(string path)
        {
            return Lobby.Active(path).GetComponent<UILabel>().text;
        }

        // the menu from the main menu, once started with its open times (the wait panel gone)
        internal static void Open()
        {
            Lobby.Click("btnUltimate");
            // The condition also requires UltimateGameLogic to be the current menu, so that later
            // clicks reach this menu and not the main menu.
            Assert.True(Lobby.Until(() => Lobby.Active("WholeGameLayer/TxtRank")?.GetComponent<UILabel>().text == "暂无排名"
                && SparkSingleton<UIManager>.Instance.CurrentMenu is UltimateGameLogic)); // the open times fetched
        }

        // the client's clock set to that Beijing time
        static void SetClock(DateTime beijing)
        {
            // Converts Beijing time (UTC+8) to UTC by subtracting eight hours before taking the
            // Unix timestamp; for example, 20:00 Beijing becomes 12:00 UTC.
            ClientTime.setTime(beijing.AddHours(-8).toUnixtimestamp());
        }

        [Fact]
        public void UltimateTabIsLockedForANewPlayer_ALevel10PlayerCountsDownToTheOpenTimeAndStarts()
        {
            using (var lobby = new Lobby())
            {
                Open();
                // Before the tab is chosen, the ultimate layer is not active; choosing it hides
                // the whole-game layer and, at the starting level, shows the lock tip.
                Assert.Null(Lobby.Active("UltimateGameLayer"));
                Lobby.Click("Tabs/btnUltimate");
                Assert.NotNull(Lobby.Active("UltimateGameLayer/LockLayer/LockTip"));
                Assert.Null(Lobby.Active("WholeGameLayer"));

                // Both the server record and the client are set to level 10, which the test
                // expects to lift the lock.
                lobby.Record.level = UserData.Instance.level = 10;
                // Waits until all eight open times have been fetched before it reads the first
                // one.
                Assert.True(Lobby.Until(() => UltimateGameManager.Instance.UltimateOpenTime.Count == 8));
                DateTime open = UltimateGameManager.Instance.UltimateOpenTime[0];
                // With 1 h 30 min 30 s left before opening, the test expects the four digit labels
                // 0 to 3 to read 0130, hours then minutes.
                SetClock(open.AddMinutes(-90.5));
                // Switching away and back shows the ultimate tab again under the new clock.
                Lobby.Click("Tabs/btnWhole");
                Lobby.Click("Tabs/btnUltimate");
                Assert.Null(Lobby.Active("UltimateGameLayer/LockLayer"));
                Assert.Equal("0130", string.Concat(new[] { "0", "1", "2", "3" }.Select(d => Text("CountDownLayer/" + d))));
                // During the countdown, the start button's collider is disabled, so the button
                // can't be clicked.
                Assert.False(Lobby.Active("UltimateGameLayer/btnStart").GetComponent<BoxCollider>().enabled);

                // Without another click, the test expects the open countdown to switch the menu to
                // the start layer, whose remaining time begins with 1:29:.
                SetClock(open.AddMinutes(30)); // the countdown opens it
                Assert.True(Lobby.Until(() => Lobby.Active("StartGameLayer/TxtTime") != null));
                Assert.StartsWith("1:29:", Text("StartGameLayer/TxtTime"));
                Assert.True(Lobby.Active("UltimateGameLayer/btnStart").GetComponent<BoxCollider>().enabled);
                Assert.NotNull(Lobby.Active("btnRankingNow"));
                // Puts the clock back to real time, so later tests in the collection don't see the
                // shifted clock.
                ClientTime.setTime(DateTime.UtcNow.toUnixtimestamp());
            }
        }

        [Fact]
        public void RankMenuListsThePlayersOfTheRankingGroup()
        {
            using (var lobby = new Lobby())
            {
                PlayerRankManager.rankGroupList = null; // another test's server may have filled it
                // A GUID suffix makes the rival name unique to this run, so the row lookups below
                // match only this player.
                string rival = "rival-" + Guid.NewGuid().ToString("N");
                // The rival sends the current player a friend request on the server before the
                // menu opens; the test expects this to put both players in the ranking group.
                lobby.Server.AskFriend(rival, UserData.Instance.id);
                Open();
                Lobby.Click("Tabs/btnUltimate");
                Lobby.Click("btnRankingLastSeason");
                Assert.True(Lobby.Until(() => Rows().Length == 2));
                // Both name lists are sorted before comparing, because the rows' display order is
                // not asserted.
                Assert.Equal(new[] { UserData.Instance.name, rival }.OrderBy(n => n), Rows().Select(r => r.TxtName.text).OrderBy(n => n));
                // The add-friend button is expected only on the rival's row and never on the
                // player's own row.
                Assert.All(Rows(), r => Assert.Equal(r.TxtName.text == rival, r.transform.Find("btnAddFriend").gameObject.activeSelf));
            }
        }

        static UltimateGameRankItemLogic[] Rows()
        {
            // Keeps only the rows that are active in the hierarchy, so hidden row objects aren't
            // counted.
            return UnityEngine.Object.FindObjectsOfType<UltimateGameRankItemLogic>().Where(r => r.gameObject.activeInHierarchy).ToArray();
        }

        [Fact]
        public void BlackTaskRewardIsRefusedUntilTheServerHasTheTaskDone()
        {
            using (var lobby = new Lobby())
            {
                lobby.Record.level = UserData.Instance.level = 5; // the task shows from team level 6
                UserData.Instance.rankTask.val = 3;               // races the server has not counted
                Open();
                // The description shows the client's count of 3 of 3, although the server has not
                // counted those races.
                Assert.Equal("完成3场黑猫赛(3/3)", Text("m_TaskInfoHolder/TxtDes"));
                Lobby.Click("btnGet");
                // The server refuses the reward, and a common menu with the expected refusal text
                // appears; btnOK closes it before the retry.
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "任务还没有完成") != null));
                Lobby.Click("btnOK");

                // Once the server record also holds 3, the same click succeeds; gold is read just
                // before the click to measure the reward.
                lobby.Record.rankTask.val = 3;
                int gold = lobby.Record.gold;
                Lobby.Click("btnGet");
                Assert.True(Lobby.Until(() => Lobby.Menu<TrophiesMenuLogic>() != null));
                Assert.Equal(gold + 200, lobby.Record.gold); // the loot of the blackTask row
                // The task order moves to 1, the next task's description starts at 0 of 2, and the
                // get button is disabled again.
                Assert.Equal(1, lobby.Record.rankTask.order);
                Assert.Equal("黑猫赛获得2个胜利币(0/2)", Text("m_TaskInfoHolder/TxtDes"));
                Assert.False(Lobby.Active("btnGet").GetComponent<BoxCollider>().enabled);
            }
        }
    }
}
