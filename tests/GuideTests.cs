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
        static string Errors() { return string.Join(" | ", Engine.Errors.Select(e => string.Join("/", e.Split('\n').Take(3))).Distinct()); }

        // A player as the tutorial finds one (named by its id, bestLevel 0) signs in: the tutorial "Teach_0_0" (placed
        // on its scene's load) is run to its end, the pet and sign-in pop-ups are closed, the naming guide's dialog
        // is clicked on and the name "Runner" is chosen; ends at the main menu.
        static string FirstLogin(GameServer.Server server)
        {
            string passport = "first-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            UserData record = server.Record(passport);
            record.name = record.id.ToString();
            Level.PlaceOnLoad("Teach_0_0", 10001);
            var go = new GameObject("ClientBoot");
            go.SetActive(false);
            ClientBoot boot = go.AddComponent<ClientBoot>();
            boot.centerUrl = server.CenterUrl;
            boot.tcpPort = server.TcpPort;
            go.SetActive(true);
            Assert.True(Lobby.Until(() => Lobby.Active("btnLogin") != null));
            Lobby.Click("btnLogin");
            Assert.True(Lobby.Until(() => Lobby.Menu<RegisterLoginMenu>() != null));
            Lobby.Menu<RegisterLoginMenu>().input.value = passport;
            Lobby.Click("loginBtn");
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Errors());
            Assert.True(Lobby.Until(() => Lobby.Menu<NewFunctionMenu>() != null, 6000), Errors());
            Lobby.Click("btnOK");
            Assert.True(Lobby.Until(() => Lobby.Menu<ActivityMenuLogic2>() != null), Errors());
            Lobby.Click("btnClose");
            Assert.True(Lobby.Until(() => Lobby.Active("dialog/dialogText") != null && Lobby.Active("clickContinue") != null), Errors());
            Assert.Equal("给自己起个名字吧", Lobby.Active("dialog/dialogText").GetComponent<UILabel>().text);
            Lobby.Click("bgCollider");
            Assert.True(Lobby.Until(() => Lobby.Menu<SettingNameMenu>() != null && Lobby.Menu<SettingNameMenu>().nameInput.value != ""), Errors());
            Lobby.Menu<SettingNameMenu>().nameInput.value = "Runner";
            Lobby.Click("setName");
            Assert.True(Lobby.Until(() => Lobby.Menu<SettingNameMenu>() == null), Errors());
            return passport;
        }

        static void Stop(GameServer.Server server)
        {
            if (URTCPClient.Instance != null) URTCPClient.Instance.Stop();
            Engine.Reset();
            server.Stop();
        }

        [Fact]
        public void FirstLogin_GoesThroughTheTutorialAndNaming_ToTheMainMenu()
        {
            Engine.Reset();
            URRestRequest.token = null;
            UserData.Instance = null;
            GameServer.Server server = GameServer.Server.Start();
            try
            {
                string passport = FirstLogin(server);
                Assert.Equal("Runner", server.Record(passport).name);
                Assert.Contains(2105, server.Record(passport).finishedGuides);
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null && Lobby.Menu<MainMenuLogic3>().TxtName.text == "Runner"), Errors());
                Assert.True(Lobby.Until(() => Lobby.Active("finger/fingerBtn") != null), Errors());
                Lobby.Click("finger/fingerBtn");
                Assert.True(Lobby.Until(() => Lobby.Menu<LevelSelectMenuLogic>() != null), Errors());
                Assert.Contains(2106, server.Record(passport).finishedGuides);
            }
            finally
            {
                Stop(server);
            }
        }
    }
}
