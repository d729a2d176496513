using System;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class GuideTests
    {
        static string Errors() { return string.Join(" | ", Engine.Errors.Select(e => string.Join("/", e.Split('\n').Take(3))).Distinct()); }

        [Fact]
        public void FirstLogin_GoesThroughTheTutorialAndNaming_ToTheMainMenu()
        {
            Engine.Reset();
            URRestRequest.token = null;
            UserData.Instance = null;
            GameServer.Server server = GameServer.Server.Start();
            try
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
                Assert.True(Lobby.Until(() => Lobby.Menu<SettingNameMenu>() != null && Lobby.Menu<SettingNameMenu>().nameInput.value != ""), Errors());
                Lobby.Menu<SettingNameMenu>().nameInput.value = "Runner";
                Lobby.Click("setName");
                Assert.True(Lobby.Until(() => Lobby.Menu<SettingNameMenu>() == null), Errors());
                Assert.Equal("Runner", server.Record(passport).name);
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null && Lobby.Menu<MainMenuLogic3>().TxtName.text == "Runner"), Errors());
            }
            finally
            {
                if (URTCPClient.Instance != null) URTCPClient.Instance.Stop();
                Engine.Reset();
                server.Stop();
            }
        }
    }
}
