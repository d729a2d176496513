using System;
using System.Linq;
using System.Threading;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A new player signed in to the main menu against the game-server stand-in running in this process, as the
    // program joins it (ClientBoot, the login button, RegisterLoginMenu: Boot and SignIn, which the sign-in's own
    // tests take too); the menu tests start from here. REST and TCP run on other threads: the frames are driven with
    // a small real pause each. Dispose ends client and server.
    public sealed class Lobby : IDisposable
    {
        public readonly GameServer.Server Server;

        public Lobby()
        {
            Server = GameServer.Server.Start();
            Boot(Server.CenterUrl, Server.TcpPort);
            // The random suffix makes each Lobby a new player on the server.
            SignIn("lobby-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // Name and gold are filled only after the player's data arrives, so both are waited
            // on, not just the menu.
            Assert.True(Until(() => Menu<MainMenuLogic3>() != null && Menu<MainMenuLogic3>().TxtName.text != ""
                && UpperBarLogic.Instance != null && UpperBarLogic.Instance.TxtGold.text != ""),
                "no main menu; errors: " + string.Join(" | ", Engine.Errors));
        }

        // The program started anew: the first scene (ClientBoot) with the center's address and the TCP port, set
        // before it wakes up.
        public static void Boot(string centerUrl, int tcpPort)
        {
            // Token and UserData.Instance are static and would carry over from an earlier test.
            Engine.Reset();
            URRestRequest.token = null;
            UserData.Instance = null;
            var go = new GameObject("ClientBoot");
            // It is inactive while the address and port are set, so ClientBoot's Awake already
            // sees them.
            go.SetActive(false);
            ClientBoot boot = go.AddComponent<ClientBoot>();
            boot.centerUrl = centerUrl;
            boot.tcpPort = tcpPort;
            go.SetActive(true);
        }

        // From the login button through RegisterLoginMenu with a typed passport.
        public static void SignIn(string passport)
        {
            Assert.True(Until(() => Active("btnLogin") != null), "no login button");
            Click("btnLogin");
            Assert.True(Until(() => Menu<RegisterLoginMenu>() != null && Menu<RegisterLoginMenu>().input.value != ""));
            Menu<RegisterLoginMenu>().input.value = passport;
            Click("loginBtn");
        }

        // the signed-in player's record on the server
        public UserData Record
        {
            // Read by the client's id, so a player must be signed in.
            get { return Server.Record(UserData.Instance.id); }
        }

        public void Dispose()
        {
            // The TCP client is stopped before the engine reset and the server stop.
            if (URTCPClient.Instance != null) URTCPClient.Instance.Stop();
            Engine.Reset();
            Server.Stop();
        }

        // frames with a real pause, until the condition holds (false after maxFrames)
        public static bool Until(Func<bool> condition, int maxFrames = 4000)
        {
            // At most 4000 frames of at least 2 ms each, so at least about 8 s before giving up.
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Engine.Frame(1f / 60f);
                // The real pause gives the REST and TCP threads time to answer.
                Thread.Sleep(2);
            }
            // One last check after the final frame; with maxFrames 0 this is the only check.
            return condition();
        }

        // the active object of that name, or at the end of that path
        public static GameObject Active(string name)
        {
            // The "/" before name makes a path match only at a name boundary. If several objects
            // match, the first found wins.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .FirstOrDefault(g => g.activeInHierarchy && (g.name == name || Path(g.transform).EndsWith("/" + name)));
        }

        static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

        // NGUI's OnClick on the active object, as the host's `click` sends it
        public static void Click(string name)
        {
            GameObject button = Active(name);
            Assert.True(button != null, "no active " + name);
            UICamera.Notify(button, "OnClick", null);
        }

        public static T Menu<T>() where T : MenuBase
        {
            return SparkSingleton<UIManager>.Instance.getMenu<T>();
        }

        // NGUI's OnPress down and up on the active object, as the race HUD's buttons take it
        public static void Press(string name)
        {
            UICamera.Notify(Active(name), "OnPress", true);
            UICamera.Notify(Active(name), "OnPress", false);
        }

        // the errors logged since the engine's reset, the first lines of each
        public static string Errors()
        {
            // Distinct drops errors that repeat every frame.
            return string.Join(" | ", Engine.Errors.Select(e => string.Join("/", e.Split('\n').Take(3))).Distinct());
        }

        // the open message box whose text passes the test
        public static CommonMenuLogic CommonMenu(Func<string, bool> text)
        {
            return UnityEngine.Object.FindObjectsOfType<CommonMenuLogic>()
                .FirstOrDefault(m => m.gameObject.activeInHierarchy && text(m.contentLabel.text));
        }
    }
}
