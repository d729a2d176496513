/*
 * Plays the lobby's task flows by clicking through menus. Buying a box counts daily task 8 in the
 * record, a red dot appears on the task button, and claiming the reward pays diamonds once. A
 * second claim, forced by resetting the client's flag, is refused by the server. The other test
 * reads the season task rows, follows a daily task's goto button to the rank menu, and reads the
 * ladder menu's season labels.
 */
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The tasks of a new player: a daily task counting a box bought in the box shop, reported to the server and
    // claimed in the task menu (btnTask); the season tasks in the task menu and the ladder menu (btnLadder).
    [Collection("Engine")]
    public class TaskMenuTests
    {
        static string Text(string path)
        {
            // If the object at the path is not active, Lobby.Active gives null and this call
            // throws instead of returning an empty text.
            return Lobby.Active(path).GetComponent<UILabel>().text;
        }

        [Fact]
        public void BoughtBoxCountsTheDailyTaskWhoseRewardIsClaimedOnce()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnBox");
                // The cost label reading 270 marks the box shop as loaded before the gold button
                // is clicked.
                Assert.True(Lobby.Until(() => Object.FindObjectOfType<LotteryBoxLogic>() != null
                    && Object.FindObjectOfType<LotteryBoxLogic>().DiamondCostTxt2.text == "270"));
                Lobby.Click("gold_btn");
                // The record's daily task 8 reaching 1 shows that the box purchase was reported to
                // the server.
                Assert.True(Lobby.Until(() => lobby.Record.TaskStatuses.Single(t => t.task == 8).val == 1));
                Assert.True(Lobby.Until(() => Lobby.Active("OpenBox/Tips") != null)); // the draw shown
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Active("BoxShopMenu/btnReturn(Clone)/btnReturn") != null));
                Lobby.Click("BoxShopMenu/btnReturn(Clone)/btnReturn");
                Assert.True(Lobby.Until(() => Lobby.Active("btnTask/TaskIcon/Tip") != null)); // the red dot

                Lobby.Click("btnTask");
                Assert.True(Lobby.Until(() => Lobby.Active("Grid/1") != null)); // its start shows the growth tab
                Lobby.Click("TabDaily");
                // The text is read right after the tab click with no wait, so switching tabs is
                // expected to redraw the rows within the click.
                Assert.Equal("购买1次宝箱", Text("Grid/00/TxtDesc"));
                Assert.Equal("1/1", Text("Grid/00/TxtProgress"));
                Lobby.Click("Grid/00/BtnGet");
                Assert.True(Lobby.Until(() => Lobby.Active("PveTrophiesMenu/TrophyGrid/10001/txt") != null));
                Assert.Equal("20", Text("PveTrophiesMenu/TrophyGrid/10001/txt"));
                Assert.Equal(120, lobby.Record.diamond);
                Assert.True(lobby.Record.TaskStatuses.Single(t => t.task == 8).rewardGot);
                // The record's 120 diamonds and the upper bar's label must agree after the claim.
                Assert.Equal("120", UpperBarLogic.Instance.TxtDiamond.text);

                // a client that missed the claim asks again: refused
                UserData.Instance.DailyTaskStatuses.Single(t => t.task == 8).rewardGot = false;
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Active("TabGrowth") != null));
                Lobby.Click("TabGrowth");
                Lobby.Click("TabDaily");
                Lobby.Click("Grid/00/BtnGet");
                // The server's refusal arrives as a common menu with that message, and the
                // record's diamonds stay at 120.
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(t => t == "奖励已经领取过了") != null));
                Assert.Equal(120, lobby.Record.diamond);
            }
        }

        [Fact]
        public void SeasonTasksShowInTheTaskMenuAndTheLadderMenuShowsTheSeason_ATaskGoesToItsMenu()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnTask");
                Assert.True(Lobby.Until(() => Lobby.Active("Grid/1") != null));
                Lobby.Click("TabSeason");
                Assert.Equal(new[] { "赛季任务一", "赛季任务二", "赛季任务三" },
                    new[] { "00", "01", "02" }.Select(row => Text("Grid/" + row + "/TxtTaskType")));
                Assert.Equal("完成3场黑猫赛", Text("Grid/00/TxtDesc"));
                Assert.NotNull(Lobby.Active("Grid/00/BtnGoto")); // the current one
                Assert.NotNull(Lobby.Active("Grid/01/BtnUnfinished"));

                Lobby.Click("TabDaily");
                Assert.Equal("给好友赠送3次体力", Text("Grid/05/TxtDesc"));
                Lobby.Click("Grid/05/BtnGoto");
                Assert.True(Lobby.Until(() => Lobby.Menu<RankMenuLogic>() != null));
                Lobby.Click("RankMenu/btnReturn(Clone)/btnReturn");
                Lobby.Click("TaskMenu/btnReturn(Clone)/btnReturn");
                Assert.True(Lobby.Until(() => Lobby.Active("btnLadder") != null));

                Lobby.Click("btnLadder");
                // The ?. operator lets the wait poll before the label exists, and the wait ends
                // once the label is filled.
                Assert.True(Lobby.Until(() => Lobby.Active("s_TaskStartTime")?.GetComponent<UILabel>().text != ""));
                System.DateTime now = ClientTime.Now;
                // The season is expected to start on the first day of ClientTime's current month.
                Assert.Equal(now.Year + "年" + now.Month + "月1日", Text("s_TaskStartTime"));
                Assert.Equal("0", Text("rankPoint"));
                Assert.Equal("今日已参加[f5d625]0/5[-]场排位赛", Text("s_TodayPlayed"));
                Assert.Equal("0%", Text("s_RewardPercent1"));
                Assert.Equal("0", Text("s_RankTicket"));
            }
        }
    }
}
