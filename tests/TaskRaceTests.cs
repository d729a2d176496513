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
        static string Errors() { return string.Join(" | ", Engine.Errors.Select(e => string.Join("/", e.Split('\n').Take(12))).Distinct()); }

        static string Dump() { return string.Join(";", Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.name + "=" + l.text)); }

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
                lobby.Record.bestLevel = UserData.Instance.bestLevel = 12;
                Level.PlaceOnLoad("Map_0_0", 0, 30f, 0);
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                Lobby.Click("btnPVE");
                Assert.True(Lobby.Until(() => Lobby.Active("LevelInfomation/LevelName") != null
                    && Lobby.Active("LevelInfomation/LevelName").GetComponent<UILabel>().text != "" && Lobby.Menu<StoryMenu>() == null), Errors() + Dump());
                Lobby.Click("UnLockLevel");
                Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<TaskBarMenu>() != null, 3000), Errors());
                Assert.True(Lobby.Until(() => Text("TaskBarMenu/task0/desp") != ""));
                Assert.Equal(new[] { "{0}秒", "死亡{0}次", "{0}次" }, new[] { "task0", "task1", "task2" }.Select(t => Text("TaskBarMenu/" + t + "/desp")));
                Assert.Equal("0/2", Text("TaskBarMenu/task1/value"));
                // the time condition (put first) counts the race's seconds on its bar
                Assert.True(Lobby.Until(() => Text("TaskBarMenu/task0/value") == "1/90", 1000), Errors());
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Errors());
                // finished in time with no trap hit: those two stars; the death task (status 3 for no death,
                // judged as at most 2) not
                LevelData record = lobby.Record.Levels.Single(l => l.level == 0);
                Assert.Equal(new[] { false, true, true }, new[] { record.task0, record.task1, record.task2 });
                LevelData shown = UserData.Instance.Levels.Single(l => l.level == 0);
                Assert.Equal(new[] { false, true, true }, new[] { shown.task0, shown.task1, shown.task2 });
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
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                Lobby.Click("btnPVE");
                Assert.True(Lobby.Until(() => Lobby.Active("UnLockLevel") != null && Lobby.Menu<StoryMenu>() == null), Errors());
                Lobby.Click("UnLockLevel");
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Errors());
                Assert.True(Lobby.Until(() => lobby.Record.TaskStatuses.Single(t => t.type == 1 && t.task == 3).val == 1), Errors());
            }
        }
    }
}
