/*
 * Walks the login path from ClientBoot to the main menu, along with its failure branches: an empty
 * passport, a passport refused by the center, a 401 on a later request, and a center that cannot
 * be reached. All but the last test start their own server, and every test stops the client in
 * finally, so the next test in the Engine collection starts from a reset engine. The checks cover
 * both the interface (menus, message boxes, the login button) and the client's state
 * (URRestRequest.token and UserData.Instance).
 */
using System;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The start against the game-server stand-in running in this process: ClientBoot creates the first scene,
    // StartCheckLoginMenu shows the login button, the sign-in (RegisterLoginMenu, ValnetorSDK) asks the center,
    // RMDEMO_Manager logs in (api/login, TCP, api/userdata, configs...) and the main menu shows the player.
    // REST and TCP run on other threads: the frames are driven with a small real pause each.
    [Collection("Engine")]
    public class LoginFlowTests
    {
        static void ClickOK(CommonMenuLogic menu)
        {
            // Presses the btnOK inside the given box. Lobby.Click takes the first active object by
            // name and could reach another btnOK.
            UICamera.Notify(menu.transform.Find("btnOK").gameObject, "OnClick", null);
        }

        const string Retry = "连接失败，请检查网络，点击确定重试";
        const string Disconnected = "连接已断开，请重新登陆";

        static void StopClient()
        {
            // The TCP client is stopped before the engine is reset.
            if (URTCPClient.Instance != null) URTCPClient.Instance.Stop();
            Engine.Reset();
        }

        [Fact]
        public void NewUser_ReachesTheMainMenu_ShowingTheirData()
        {
            var server = GameServer.Server.Start();
            try
            {
                Lobby.Boot(server.CenterUrl, server.TcpPort);
                // The address and port given to ClientBoot must have reached the REST client and
                // the TCP client.
                Assert.Equal(server.CenterUrl, SparkSingleton<URRestClient>.Instance.CenterAPI);
                Assert.Equal(server.TcpPort, URTCPClient.Instance.port);

                Lobby.SignIn("flow-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null && Lobby.Menu<MainMenuLogic3>().TxtName.text != ""),
                    "no main menu; errors: " + string.Join(" | ", Engine.Errors));

                UserData user = UserData.Instance;
                Assert.NotNull(user);
                Guid token;
                // After a successful login, the REST token holds a Guid string.
                Assert.True(Guid.TryParse(URRestRequest.token, out token));
                Assert.NotNull(user.friendList);
                Assert.NotNull(user.mailList);

                MainMenuLogic3 main = Lobby.Menu<MainMenuLogic3>();
                Assert.Equal(user.name, main.TxtName.text);
                // TxtLvl shows the level plus one, so a record level of 0 reads "1".
                Assert.Equal((user.level + 1).ToString(), main.TxtLvl.text);
                Assert.True(Lobby.Until(() => UpperBarLogic.Instance != null && UpperBarLogic.Instance.TxtGold.text != ""));
                Assert.Equal(user.gold.ToString(), UpperBarLogic.Instance.TxtGold.text);
                Assert.Equal(user.diamond.ToString(), UpperBarLogic.Instance.TxtDiamond.text);
                // The start-check menu must have closed once the main menu is up.
                Assert.True(Lobby.Until(() => Lobby.Menu<StartCheckLogintMenu>() == null));
            }
            finally
            {
                StopClient();
                server.Stop();
            }
        }

        [Fact]
        public void EmptyPassport_IsRefusedByTheLoginMenu()
        {
            var server = GameServer.Server.Start();
            try
            {
                Lobby.Boot(server.CenterUrl, server.TcpPort);
                Lobby.SignIn("");

                // The empty passport is refused locally, so the login menu stays open and no token
                // is set.
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "用户名不能为空") != null));
                Assert.NotNull(Lobby.Menu<RegisterLoginMenu>());
                Assert.Null(URRestRequest.token);
            }
            finally
            {
                StopClient();
                server.Stop();
            }
        }

        [Fact]
        public void PassportRefusedByTheCenter_ShowsItsMessageAndTheLoginButtonAgain()
        {
            var server = GameServer.Server.Start();
            try
            {
                Lobby.Boot(server.CenterUrl, server.TcpPort);
                Assert.True(Lobby.Until(() => Lobby.Active("btnLogin") != null));

                // the +ID: path with an empty value hands the passport to the SDK as it is
                ((ValnetorSDK)SparkSingleton<SparkSDKManager>.Instance.sdk).doLogin("");

                // The center's refusal text comes from the server, so any non-empty box other than
                // the retry message counts as that refusal.
                Func<string, bool> refusal = text => !string.IsNullOrEmpty(text) && text != Retry;
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(refusal) != null));
                ClickOK(Lobby.CommonMenu(refusal));
                Engine.Run(2);
                Assert.Null(Lobby.CommonMenu(refusal));
                Assert.NotNull(Lobby.Active("btnLogin"));
                Assert.Null(URRestRequest.token);
                // A refused sign-in leaves no player data behind.
                Assert.Null(UserData.Instance);
            }
            finally
            {
                StopClient();
                server.Stop();
            }
        }

        [Fact]
        public void Unauthorized_TakesThePlayerBackToTheLoginButton()
        {
            var server = GameServer.Server.Start();
            try
            {
                Lobby.Boot(server.CenterUrl, server.TcpPort);
                Lobby.SignIn("expired-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null && Lobby.Menu<MainMenuLogic3>().TxtName.text != ""));

                // a token the server does not know: it answers 401
                URRestRequest.token = Guid.NewGuid().ToString();
                URRestClient rest = SparkSingleton<URRestClient>.Instance;
                // getUserData is started directly with an empty callback. What is checked is the
                // client's handling of the 401, not the callback.
                rest.StartCoroutine(rest.getUserData((success, data) => { }));

                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == Disconnected) != null));
                ClickOK(Lobby.CommonMenu(text => text == Disconnected));

                Assert.True(Lobby.Until(() => Lobby.Active("btnLogin") != null));
                // The disconnect clears the token and closes the main menu and the upper bar,
                // leaving the start-check menu.
                Assert.Null(URRestRequest.token);
                Assert.True(Lobby.Menu<MainMenuLogic3>() == null);
                Assert.True(UpperBarLogic.Instance == null);
                Assert.NotNull(Lobby.Menu<StartCheckLogintMenu>());
            }
            finally
            {
                StopClient();
                server.Stop();
            }
        }

        [Fact]
        public void CenterDown_ShowsTheRetryDialog_AndSendsAgainOnOK()
        {
            try
            {
                // No server is started, so the center address points at a port from FreePort with
                // nothing behind it. The login never gets as far as the TCP port.
                Lobby.Boot("http://127.0.0.1:" + GameServer.Server.FreePort() + "/URCenterServer/", 8081);
                Lobby.SignIn("nobody");

                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == Retry) != null));
                CommonMenuLogic first = Lobby.CommonMenu(text => text == Retry);
                ClickOK(first);

                // Unity's == reports a destroyed object as null, so this waits until the first box
                // is gone and a new retry box has appeared.
                Assert.True(Lobby.Until(() => first == null && Lobby.CommonMenu(text => text == Retry) != null));
                Assert.Null(URRestRequest.token);
            }
            finally
            {
                StopClient();
            }
        }
    }
}
