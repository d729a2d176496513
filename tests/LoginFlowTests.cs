using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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
        public LoginFlowTests()
        {
            Engine.Reset();
            URRestRequest.token = null;
            UserData.Instance = null;
        }

        // frames with a real pause, until the condition holds (false after maxFrames)
        static bool Until(Func<bool> condition, int maxFrames = 4000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Engine.Frame(1f / 60f);
                Thread.Sleep(2);
            }
            return condition();
        }

        static GameObject Active(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        static void Click(string name)
        {
            GameObject button = Active(name);
            Assert.True(button != null, "no active " + name);
            UICamera.Notify(button, "OnClick", null);
        }

        static T Menu<T>() where T : MenuBase
        {
            return SparkSingleton<UIManager>.Instance.getMenu<T>();
        }

        // the open message box whose text passes the test (other requests may have their own box open)
        static CommonMenuLogic CommonMenu(Func<string, bool> text)
        {
            return UnityEngine.Object.FindObjectsOfType<CommonMenuLogic>()
                .FirstOrDefault(m => m.gameObject.activeInHierarchy && text(m.contentLabel.text));
        }

        static void ClickOK(CommonMenuLogic menu)
        {
            UICamera.Notify(menu.transform.Find("btnOK").gameObject, "OnClick", null);
        }

        const string Retry = "连接失败，请检查网络，点击确定重试";
        const string Disconnected = "连接已断开，请重新登陆";

        // The first scene, with the settings a test gives before it wakes up.
        static ClientBoot Boot(string centerUrl, int tcpPort)
        {
            var go = new GameObject("ClientBoot");
            go.SetActive(false);
            ClientBoot boot = go.AddComponent<ClientBoot>();
            boot.centerUrl = centerUrl;
            boot.tcpPort = tcpPort;
            go.SetActive(true);
            return boot;
        }

        // From the login button through RegisterLoginMenu with a typed passport.
        static void SignIn(string passport)
        {
            Assert.True(Until(() => Active("btnLogin") != null), "no login button");
            Click("btnLogin");
            Assert.True(Until(() => Menu<RegisterLoginMenu>() != null && Menu<RegisterLoginMenu>().input.value != ""));
            Menu<RegisterLoginMenu>().input.value = passport;
            Click("loginBtn");
        }

        static void StopClient()
        {
            if (URTCPClient.Instance != null) URTCPClient.Instance.Stop();
            Engine.Reset();
        }

        [Fact]
        public void NewUser_ReachesTheMainMenu_ShowingTheirData()
        {
            var server = GameServer.Server.Start();
            try
            {
                ClientBoot boot = Boot(server.CenterUrl, server.TcpPort);
                Assert.Equal(server.CenterUrl, SparkSingleton<URRestClient>.Instance.CenterAPI);
                Assert.Equal(server.TcpPort, URTCPClient.Instance.port);

                SignIn("flow-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                Assert.True(Until(() => Menu<MainMenuLogic3>() != null && Menu<MainMenuLogic3>().TxtName.text != ""),
                    "no main menu; errors: " + string.Join(" | ", Engine.Errors));

                UserData user = UserData.Instance;
                Assert.NotNull(user);
                Guid token;
                Assert.True(Guid.TryParse(URRestRequest.token, out token));
                Assert.NotNull(user.friendList);
                Assert.NotNull(user.mailList);

                MainMenuLogic3 main = Menu<MainMenuLogic3>();
                Assert.Equal(user.name, main.TxtName.text);
                Assert.Equal((user.level + 1).ToString(), main.TxtLvl.text);
                Assert.True(Until(() => UpperBarLogic.Instance != null && UpperBarLogic.Instance.TxtGold.text != ""));
                Assert.Equal(user.gold.ToString(), UpperBarLogic.Instance.TxtGold.text);
                Assert.Equal(user.diamond.ToString(), UpperBarLogic.Instance.TxtDiamond.text);
                Assert.True(Until(() => Menu<StartCheckLogintMenu>() == null));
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
                Boot(server.CenterUrl, server.TcpPort);
                SignIn("");

                Assert.True(Until(() => CommonMenu(text => text == "用户名不能为空") != null));
                Assert.NotNull(Menu<RegisterLoginMenu>());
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
                Boot(server.CenterUrl, server.TcpPort);
                Assert.True(Until(() => Active("btnLogin") != null));

                // the +ID: path with an empty value hands the passport to the SDK as it is
                ((ValnetorSDK)SparkSingleton<SparkSDKManager>.Instance.sdk).doLogin("");

                Func<string, bool> refusal = text => !string.IsNullOrEmpty(text) && text != Retry;
                Assert.True(Until(() => CommonMenu(refusal) != null));
                ClickOK(CommonMenu(refusal));
                Engine.Run(2);
                Assert.Null(CommonMenu(refusal));
                Assert.NotNull(Active("btnLogin"));
                Assert.Null(URRestRequest.token);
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
                Boot(server.CenterUrl, server.TcpPort);
                SignIn("expired-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                Assert.True(Until(() => Menu<MainMenuLogic3>() != null && Menu<MainMenuLogic3>().TxtName.text != ""));

                // a token the server does not know: it answers 401
                URRestRequest.token = Guid.NewGuid().ToString();
                URRestClient rest = SparkSingleton<URRestClient>.Instance;
                rest.StartCoroutine(rest.getUserData((success, data) => { }));

                Assert.True(Until(() => CommonMenu(text => text == Disconnected) != null));
                ClickOK(CommonMenu(text => text == Disconnected));

                Assert.True(Until(() => Active("btnLogin") != null));
                Assert.Null(URRestRequest.token);
                Assert.True(Menu<MainMenuLogic3>() == null);
                Assert.True(UpperBarLogic.Instance == null);
                Assert.NotNull(Menu<StartCheckLogintMenu>());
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
            // a loopback port nothing listens on
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            try
            {
                Boot("http://127.0.0.1:" + port + "/URCenterServer/", 8081);
                SignIn("nobody");

                Assert.True(Until(() => CommonMenu(text => text == Retry) != null));
                CommonMenuLogic first = CommonMenu(text => text == Retry);
                ClickOK(first);

                Assert.True(Until(() => first == null && CommonMenu(text => text == Retry) != null));
                Assert.Null(URRestRequest.token);
            }
            finally
            {
                StopClient();
            }
        }
    }
}
