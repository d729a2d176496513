using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The race's tasks: a hard-mode race's level conditions (the task bar, the stars the server answers), a task
    // counted in a race and reported, the mist challenge.
    [Collection("Engine")]
    public class TaskRaceTests
    {
        /// <summary>
        /// Throws if the path has no active object or it carries no UILabel; the tests call it only
        /// after waiting for the menu.
        /// </summary>
        static string Text(string path)
        {
            return Lobby.Active(path).GetComponent<UILabel>().text;
        }

        // all normal levels passed: the level select opens in hard mode on level 0
        [Fact]
        public void HardRace_ConditionsShowOnTheTaskBar_AndTheServerAnswersTheStars()
        {
            using (var lobby = new Lobby())
            {
                // Both the server's record and the client's copy are set, so the level select and
                // the server agree that every normal level is passed.
                lobby.Record.bestLevel = UserData.Instance.bestLevel = 12;
                Level.PlaceOnLoad("Map_0_0", 0, 30f, 0);
                Level.Enter();
                Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<TaskBarMenu>() != null, 3000), Lobby.Errors());
                Assert.True(Lobby.Until(() => Text("TaskBarMenu/task0/desp") != ""));
                // The bar lists the three conditions in this order, so task0 is the time condition
                // used below.
                Assert.Equal(new[] { "用时", "死亡次数", "被陷阱击中" }, new[] { "task0", "task1", "task2" }.Select(t => Text("TaskBarMenu/" + t + "/desp")));
                // The death bar starts at zero against the two deaths the star still allows.
                Assert.Equal("0/2", Text("TaskBarMenu/task1/value"));
                // the time condition (put first) counts the race's seconds on its bar
                Assert.True(Lobby.Until(() => Text("TaskBarMenu/task0/value") == "1/90", 1000), Lobby.Errors());
                // The finish can take up to six seconds of game time, longer than the default
                // wait.
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Lobby.Errors());
                // finished in time with no death and no trap hit: the three stars (the death task's status 3, no
                // death, judged as at most 2 deaths)
                LevelData record = lobby.Record.Levels.Single(l => l.level == 0);
                // These are the stars the server stored, not the ones the client worked out.
                Assert.Equal(new[] { true, true, true }, new[] { record.task0, record.task1, record.task2 });
                LevelData shown = UserData.Instance.Levels.Single(l => l.level == 0);
                // The client's copy must match the server's answer, so the stars have come back on
                // the result.
                Assert.Equal(new[] { true, true, true }, new[] { shown.task0, shown.task1, shown.task2 });
                // Three stars on level 0 move starBestLevel on to 1.
                Assert.Equal(1, UserData.Instance.starBestLevel);
            }
        }

        // the daily tasks count ladder races (and menus); a PVE race counts the growth task "通过{0}个关卡", reported
        // on api/growthtask after the result
        [Fact]
        public void PassedLevelCountsTheGrowthTask_TheServerKeepsIt()
        {
            using (var lobby = new Lobby())
            {
                Level.PlaceOnLoad("Map_0_0", 0, 30f, 0);
                // The start menu has to close before btnPVE can be clicked.
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                Lobby.Click("btnPVE");
                // The story menu can still be covering the button when UnLockLevel first appears.
                Assert.True(Lobby.Until(() => Lobby.Active("UnLockLevel") != null && Lobby.Menu<StoryMenu>() == null), Lobby.Errors());
                Lobby.Click("UnLockLevel");
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Lobby.Errors());
                // This checks the server's record, so it passes only once the growth task report
                // has reached the server.
                Assert.True(Lobby.Until(() => lobby.Record.TaskStatuses.Single(t => t.type == 1 && t.task == 3).val == 1), Lobby.Errors());
            }
        }

        // the mist challenge from the bag (a stone's "锦标赛获得"): api/mistgame opens the stage (its three tasks), a
        // friend is invited and races along, the race (ten stamina) is reported and the clearing menu shows the tasks
        // judged
        [Fact]
        public void MistChallenge_FromTheBag_RaceReachesTheClearingMenu()
        {
            using (var lobby = new Lobby())
            {
                // Both copies are set so the server's checks and the client's menus see the same
                // level, stamina and stone.
                foreach (UserData user in new[] { lobby.Record, UserData.Instance })
                {
                    user.level = 6;
                    user.hp = 10;
                    user.Items = new System.Collections.Generic.List<ItemData> { new ItemData { itemId = 10013, count = 1 } };
                }
                // a friend to invite (accepted in the mail menu)
                string passport = "friend-" + System.Guid.NewGuid().ToString("N");
                RankMenuTests.AcceptFriend(lobby, passport);
                // Two entries are expected: the accepted friend and one more already in the list.
                Assert.True(Lobby.Until(() => PlayerRankManager.Instance.friendList.Count == 2));
                Lobby.Until(() => false, 10); // the main menu comes back

                Level.PlaceOnLoad("Map_0_1", 0, 30f, 0);
                Lobby.Click("btnBag");
                                // The stone's row is the second child of the grid, and its text
                                // marks where the stone came from.
                                Assert.True(Lobby.Until(() => Lobby.Active("LeftGrid") != null && Lobby.Active("LeftGrid").transform.childCount == 2
                    && Lobby.Active("LeftGrid").transform.GetChild(1).Find("TxtDesc").GetComponent<UILabel>().text == "2.锦标赛获得"), Lobby.Errors());
                // The goto button is clicked through UICamera.Notify because it sits inside the
                // grid rather than at a fixed path.
                UICamera.Notify(Lobby.Active("LeftGrid").transform.GetChild(1).Find("btnGoto").gameObject, "OnClick", null);
                Assert.True(Lobby.Until(() => Lobby.Menu<ChampionTaskMenuLogic>() != null && Text("taskBar/0/desc") != ""), Lobby.Errors());
                Assert.Equal(new[] { "第一名到达终点", "120秒内完成", "队伍击败对手3次" }, new[] { 0, 1, 2 }.Select(i => Text("taskBar/" + i + "/desc")));
                // No race has been played today, so all three of the day's races are left.
                Assert.Equal("3/3", Text("TxtLastTimes"));
                Lobby.Click("InviteFriendBtn");
                Assert.True(Lobby.Until(() => Lobby.Active("rankGrid/item(Clone)/btnInvite") != null), Lobby.Errors());
                Engine.Frame(1f / 60f); // the row's start wires its button
                Lobby.Click("rankGrid/item(Clone)/btnInvite");
                // The friend's name shown on the panel confirms the invite was taken.
                Assert.True(Lobby.Until(() => Text("TxtFriendName") == passport), Lobby.Errors());
                int gold = lobby.Record.gold;
                Lobby.Click("btnStart");
                Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<TaskBarMenu>() != null, 3000), Lobby.Errors());
                Assert.Contains(Object.FindObjectsOfType<AI>(), ai => ai.AIName == passport); // the friend races along
                // All ten stamina points are spent on the race: 10 - 10 = 0.
                Assert.Equal(0, lobby.Record.hp);
                Assert.True(Lobby.Until(() => Lobby.Menu<ChampionClearingMenuLogic>() != null, 6000), Lobby.Errors());
                Assert.True(Lobby.Until(() => Lobby.Active("btnConfirm") != null, 1000), Lobby.Errors());
                // first, in time; no opponent hit: the first loot's 500 gold
                Assert.Equal("1", Text("orderLabel"));
                Assert.NotNull(Lobby.Active("taskOKs/0"));
                Assert.NotNull(Lobby.Active("taskOKs/1"));
                Assert.NotNull(Lobby.Active("taskFails/2"));
                // 500 gold is added to the server's record; the gold read before the start is the
                // baseline.
                Assert.Equal(gold + 500, lobby.Record.gold);
                // The client's copy is updated from the result, so both show the same gold.
                Assert.Equal(lobby.Record.gold, UserData.Instance.gold);
                // Playing once counts as one of the day's three races.
                Assert.Equal(1, lobby.Record.mistGamePlayed);
                Assert.True(Lobby.Menu<ChampionClearingMenuLogic>().boxHolders[2].activeSelf); // the friend's box
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Active("PveTrophiesMenu/Tips") != null), Lobby.Errors());
                // The trophies menu shows the same 500 gold that was added to the record.
                Assert.Equal("500", Text("TrophyGrid/10000/txt"));
                Lobby.Click("PveTrophiesMenu/btnConfirm");
                // the next stage opened: the challenge menu again, two races left
                Assert.True(Lobby.Until(() => Lobby.Menu<ChampionTaskMenuLogic>() != null && Text("TxtLastTimes") == "2/3"), Lobby.Errors());

                // the day's three races played: refused
                lobby.Record.mistGamePlayed = 3;
                // Both copies get stamina again, so stamina is not what causes the refusal.
                lobby.Record.hp = UserData.Instance.hp = 10;
                Lobby.Click("btnStart");
                Assert.True(Lobby.Until(() => FloatingBarMenu.me != null && FloatingBarMenu.me.contentLabel.text == "今日关卡挑战次数已用完，明日继续加油"));
                // The refused start leaves the stamina untouched.
                Assert.Equal(10, lobby.Record.hp);
            }
        }
    }
}
