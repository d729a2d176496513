using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The black-man mode's scripted tutorial matches (Teach_0_1..3): BlackMenu's guide and fake matching, the level
    // (placed on its scene's load), the race to the end, the teach result reported and the result menu.
    [Collection("Engine")]
    public class BlackManGuideTests
    {
        // the tutorial scene as its designer placed it: the ground, the start bundle (the start point, the black man's
        // place behind it), the start trigger, the end point, the level with its PlayerConfig and two AI runners; with
        // the player as runner, the black man the trigger past the start brings at his place
        static void PlaceOnLoad(string scene, bool isBlackMan)
        {
            System.Action<Scene, LoadSceneMode> place = null;
            place = (loaded, mode) =>
            {
                if (loaded.name != scene) return;
                // Unsubscribes first, so the level is placed once, on the first load of that scene
                // only. Loads of other scenes leave the handler waiting.
                SceneManager.sceneLoaded -= place;
                var ground = new GameObject("Ground");
                ground.tag = "Ground";
                ground.layer = LayerMask.NameToLayer("Ground");
                ground.AddComponent<BoxCollider2D>().size = new Vector2(100, 1);
                ground.transform.position = new Vector3(0, -0.5f, 0);
                var bundle = new GameObject("StartPointBundle").transform;
                At(new GameObject("StartPoint"), bundle, 0);
                // The black man's spot is "1" under BlackManPos, at x = -20. Teach03 expects the
                // player there.
                GameObject black = At(new GameObject("1"), At(new GameObject("BlackManPos"), bundle, 0).transform, -20);
                Level.Trigger<StartTrigger>("StartTrigger", 1);
                Level.Trigger<EndPointCheck>("EndPointCheck", 30);

                var go = new GameObject("Level");
                // The object stays inactive while its components are added, so their Awake runs
                // only at SetActive(true), after the fields below are set.
                go.SetActive(false);
                go.AddComponent<PVELevelConfig>().level = 10001;
                PlayerConfig config = go.AddComponent<PlayerConfig>();
                config.isBlackManMode = true;
                config.isBlackMan = isBlackMan;
                config.NeedBlackManFinishMenu = true;
                // The player as black man starts 7 after the others, not 1.
                config.StartRunDelayTime = isBlackMan ? 7 : 1;
                config.RunnerSpwanIndex = 3;
                PVEBattleInit init = go.AddComponent<PVEBattleInit>();
                // Two AI runners at x = -1 and -2, inactive until the level brings them.
                init.MainTaskHeros = new List<AI> { Body(-1), Body(-2) };
                init.StarTaskHeros = new List<AI>();
                go.SetActive(true);
                if (!isBlackMan)
                {
                    // The trigger at x = 3 gets one body placed at the black man's spot (-20).
                    Level.Trigger<TrigSpawnBlackMan>("TrigSpawnBlackMan", 3).hideAIs = new List<Hero> { Body(black.transform.position.x) };
                }
            };
            SceneManager.sceneLoaded += place;
        }

        static GameObject At(GameObject go, Transform parent, float x)
        {
            go.transform.SetParent(parent);
            go.transform.position = new Vector3(x, 0.6f, 0);
            return go;
        }

        static AI Body(float x)
        {
            GameObject ai = At(Object.Instantiate(Resources.Load<GameObject>("Client/Character/AIBase")), null, x);
            // Inactive, so the AI does nothing before the level activates it.
            ai.SetActive(false);
            return ai.GetComponent<AI>();
        }

        // from the main menu, the UltimateGame menu's btnStart (under the first tutorial's finger) opens the matching
        // of the tutorial the player has not played; its guide's dialog is read and clicked on, the match is faked
        // and the level loaded: the race is set up
        internal static void Start(string level, string dialog)
        {
            Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
            // Teach_0_3 is the only tutorial here where the player is the black man.
            PlaceOnLoad(level, level == "Teach_0_3");
            UltimateMenuTests.Open();
            // In the first tutorial the start button sits under the guide's finger, and only the
            // finger's button is clicked.
            string start = level == "Teach_0_1" ? "finger/fingerBtn" : "WholeGameLayer/btnStart";
            Assert.True(Lobby.Until(() => Lobby.Active(start) != null), Lobby.Errors());
            Lobby.Click(start);
            Assert.True(Lobby.Until(() => Lobby.Active("dialog/dialogText") != null && Lobby.Active("clickContinue") != null), Lobby.Errors());
            Assert.Equal(dialog, Lobby.Active("dialog/dialogText").GetComponent<UILabel>().text);
            Lobby.Click("bgCollider");
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
        }

        // the race's end: the result menu shows the victory coins; a click on it opens the rank menu; the player's line
        internal static string End()
        {
            Assert.True(Lobby.Until(() => Lobby.Active("pvpRewardBg") != null && Lobby.Active("tip") != null, 6000), Lobby.Errors());
            Lobby.Click("GameResultMenu/blackMask");
            Assert.True(Lobby.Until(() => Lobby.Menu<PVPRankMenuLogic>() != null && Lobby.Active("btnConfirm") != null), Lobby.Errors());
            UIShowRankInfoBlack line = Object.FindObjectsOfType<UIShowRankInfoBlack>()
                .Single(l => l.gameObject.activeInHierarchy && l.m_playerName.text == RalbeTia.Models.UserData.Instance.name);
            return line.m_battleDes.text + " " + line.m_victoryCoin.text;
        }

        // Teach_0_1: the player runs from the start, the black man comes after; at the end the tutorial's 1100 victory
        // coins are the player's; the guide is recorded done
        [Fact]
        public void Teach01_TheRunnerReachesTheEnd_GetsTheCoins()
        {
            using (var lobby = new Lobby())
            {
                Start("Teach_0_1", "小心黑衣人!躲开他,跑到终点");
                Assert.Contains(2400, lobby.Record.finishedGuides);
                Assert.Contains(2123, lobby.Record.finishedGuides);
                Assert.False(Player.Instance.IsBlackMan);
                Assert.Equal(0, Player.Instance.transform.position.x);
                Assert.Equal("[ffff00]到达终点[-] 1100", End());
                // The victory coins are kept as item 10006; its count equals the 1100 shown.
                Assert.Equal(1100, lobby.Record.Items.Single(i => i.itemId == 10006).count);
            }
        }

        // Teach_0_3: the player is the black man, brought to its place behind the start, and runs to the end
        [Fact]
        public void Teach03_ThePlayerIsTheBlackMan()
        {
            using (var lobby = new Lobby())
            {
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                // With guides 2400 and 2401 done, the unplayed tutorial that btnStart opens is
                // Teach_0_3.
                RalbeTia.Models.UserData.Instance.finishedGuides.AddRange(new[] { 2400, 2401 });
                Start("Teach_0_3", "这次你是黑衣人,抓住他们");
                Assert.True(Player.Instance.IsBlackMan);
                Assert.Equal(-20, Player.Instance.transform.position.x);
                Assert.Equal("[ff0000]捕获0人 1500", End());
                Assert.Contains(2130, lobby.Record.finishedGuides);
                Assert.Equal(1500, lobby.Record.Items.Single(i => i.itemId == 10006).count);
            }
        }
    }
}
