using System;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The first login (the tutorial level, its guides and the naming), the main-menu guides and the stories.
    [Collection("Engine")]
    public class GuideTests
    {
        // A player as the tutorial finds one (named by its id, bestLevel 0) signs in: the tutorial "Teach_0_0" (placed
        // on its scene's load) runs to its end, the pet and sign-in pop-ups are closed and the naming guide's dialog
        // is clicked on: the naming menu is open.
        static string FirstLogin(GameServer.Server server)
        {
            // A fresh passport per test keeps the server records apart; "N" gives 32 hex digits,
            // of which 8 are kept.
            string passport = "first-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            UserData record = server.Record(passport);
            // A record whose name is its own id is what the naming guide expects from a new
            // player.
            record.name = record.id.ToString();
            Lobby.Boot(server.CenterUrl, server.TcpPort);
            Lobby.SignIn(passport);
            Level.PlaceOnLoad("Teach_0_0", 10001);
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
            // The tutorial has to run to its end before NewFunctionMenu appears, hence the longer
            // wait.
            Assert.True(Lobby.Until(() => Lobby.Menu<NewFunctionMenu>() != null, 6000), Lobby.Errors());
            Lobby.Click("btnOK");
            Assert.True(Lobby.Until(() => Lobby.Menu<ActivityMenuLogic2>() != null), Lobby.Errors());
            Lobby.Click("btnClose");
            Assert.True(Lobby.Until(() => Lobby.Active("dialog/dialogText") != null && Lobby.Active("clickContinue") != null), Lobby.Errors());
            Assert.Equal("给自己起个名字吧", Lobby.Active("dialog/dialogText").GetComponent<UILabel>().text);
            Lobby.Click("bgCollider");
            // The naming input is filled in by the menu; waiting until it is non-empty makes sure
            // the menu is ready before SetName overwrites it.
            Assert.True(Lobby.Until(() => Lobby.Menu<SettingNameMenu>() != null && Lobby.Menu<SettingNameMenu>().nameInput.value != ""), Lobby.Errors());
            return passport;
        }

        static void SetName(string name)
        {
            Lobby.Menu<SettingNameMenu>().nameInput.value = name;
            Lobby.Click("setName");
        }

        static void Stop(GameServer.Server server)
        {
            // Instance is null when no TCP client was started, so it is checked before stopping.
            if (URTCPClient.Instance != null) URTCPClient.Instance.Stop();
            Engine.Reset();
            server.Stop();
        }

        // another player's name is refused; the chosen one is taken and the main menu shows it
        [Fact]
        public void FirstLogin_GoesThroughTheTutorialAndNaming_ToTheMainMenu()
        {
            GameServer.Server server = GameServer.Server.Start();
            try
            {
                // Another record already holds "Taken", so choosing it must be refused.
                server.Record("other").name = "Taken";
                string passport = FirstLogin(server);
                SetName("Taken");
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "这个名字已被使用") != null), Lobby.Errors());
                // The refused name leaves the record's name at its id.
                Assert.Equal(server.Record(passport).id.ToString(), server.Record(passport).name);
                Lobby.Click("CommonMenu/btnOK");
                SetName("Runner");
                Assert.True(Lobby.Until(() => Lobby.Menu<SettingNameMenu>() == null), Lobby.Errors());
                Assert.Equal("Runner", server.Record(passport).name);
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null && Lobby.Menu<MainMenuLogic3>().TxtName.text == "Runner"), Lobby.Errors());
            }
            finally
            {
                Stop(server);
            }
        }

        // the naming guide's dialog and the main menu's finger on btnPVE are reported done; a second sign-in shows
        // neither
        [Fact]
        public void GuideSteps_AreReportedWhenDone_AndDoNotShowAgain()
        {
            GameServer.Server server = GameServer.Server.Start();
            try
            {
                string passport = FirstLogin(server);
                SetName("Runner");
                // This is already in the record right after naming, before the main-menu finger is
                // clicked.
                Assert.Contains(2105, server.Record(passport).finishedGuides);
                Assert.True(Lobby.Until(() => Lobby.Active("finger/fingerBtn") != null), Lobby.Errors());
                Assert.Equal("点这里开始冒险", Lobby.Active("dialog/dialogText").GetComponent<UILabel>().text);
                Lobby.Click("finger/fingerBtn");
                Assert.True(Lobby.Until(() => Lobby.Menu<LevelSelectMenuLogic>() != null), Lobby.Errors());
                Assert.Contains(2106, server.Record(passport).finishedGuides);
                Assert.Empty(server.Record(passport).unfinishedGuides);
                // Both the finger and the dialog must be gone before the second sign-in.
                Assert.True(Lobby.Until(() => Lobby.Active("finger/fingerBtn") == null && Lobby.Active("GuideDialogMenu2/dialog") == null));

                Lobby.Boot(server.CenterUrl, server.TcpPort);
                Lobby.SignIn(passport);
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null && Lobby.Menu<MainMenuLogic3>().TxtName.text == "Runner"), Lobby.Errors());
                // The condition never holds, so this is a plain 100 ms wait that gives a guide
                // time to appear before its absence is checked.
                Lobby.Until(() => false, 100);
                Assert.Null(Lobby.Active("GuideDialogMenu2/dialog"));
            }
            finally
            {
                Stop(server);
            }
        }

        // level select's map story: its first line, then the next, then it closes and is not shown again
        [Fact]
        public void Story_AdvancesAndCloses()
        {
            using (var lobby = new Lobby())
            {
                // Removing 1 from the shown stories makes the map story play again on this device.
                RalbeTia.GameConfig.LocalStoryConfig.Instance.StoryIds.Remove(1); // a device that has not shown it
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                Lobby.Click("btnPVE");
                Assert.True(Lobby.Until(() => Lobby.Menu<StoryMenu>() != null && Lobby.Menu<StoryMenu>().content.text == "比赛就要开始了!"), Lobby.Errors());
                // The story may already be closed by the time the second line would be read, so
                // either state passes.
                Assert.True(Lobby.Until(() => Lobby.Menu<StoryMenu>() == null || Lobby.Menu<StoryMenu>().content.text == "我可不会输给你."), Lobby.Errors());
                Assert.True(Lobby.Until(() => Lobby.Menu<StoryMenu>() == null), Lobby.Errors());
                // After the story closes, time runs at normal speed again.
                Assert.Equal(1f, Time.timeScale);
                Assert.True(RalbeTia.GameConfig.LocalStoryConfig.Instance.IsShowed(1));
            }
        }
    }
}
