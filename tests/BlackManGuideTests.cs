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
        // the tutorial scene as its designer placed it: the start bundle with the black man's place behind the start,
        // the ground, the end point, two AI runners and the black man the trigger past the start brings
        static void PlaceOnLoad(string scene, bool isBlackMan, float length = 30f)
        {
            System.Action<Scene, LoadSceneMode> place = null;
            place = (loaded, mode) =>
            {
                if (loaded.name != scene) return;
                SceneManager.sceneLoaded -= place;
                var ground = new GameObject("Ground");
                ground.tag = "Ground";
                ground.layer = LayerMask.NameToLayer("Ground");
                ground.transform.position = new Vector3(length / 2, -0.5f, 0);
                ground.AddComponent<BoxCollider2D>().size = new Vector2(length + 60, 1);

                var bundle = new GameObject("StartPointBundle");
                var start = new GameObject("StartPoint");
                start.transform.SetParent(bundle.transform);
                start.transform.position = new Vector3(0, 0.6f, 0);
                var blackPos = new GameObject("BlackManPos").transform;
                blackPos.SetParent(bundle.transform);
                var one = new GameObject("1");
                one.transform.SetParent(blackPos);
                one.transform.position = new Vector3(-20, 0.6f, 0);
                var end = new GameObject("EndPointCheck");
                end.transform.position = new Vector3(length, 2, 0);
                end.AddComponent<BoxCollider2D>().isTrigger = true;
                end.GetComponent<BoxCollider2D>().size = new Vector2(1, 6);
                end.AddComponent<EndPointCheck>();

                var runners = new List<AI>();
                for (int i = 0; i < 2; i++)
                {
                    runners.Add(Body(new Vector3(-1 - i, 0.6f, 0)));
                }
                var go = new GameObject("Level");
                go.SetActive(false);
                go.AddComponent<PVELevelConfig>().level = 10001;
                PlayerConfig config = go.AddComponent<PlayerConfig>();
                config.isBlackManMode = true;
                config.isBlackMan = isBlackMan;
                config.NeedBlackManFinishMenu = true;
                config.StartRunDelayTime = 1;
                config.RunnerSpwanIndex = 3;
                PVEBattleInit init = go.AddComponent<PVEBattleInit>();
                init.MainTaskHeros = runners;
                init.StarTaskHeros = new List<AI>();
                go.SetActive(true);

                if (!isBlackMan)
                {
                    var trigger = new GameObject("TrigSpawnBlackMan");
                    trigger.transform.position = new Vector3(3, 2, 0);
                    trigger.AddComponent<BoxCollider2D>().isTrigger = true;
                    trigger.GetComponent<BoxCollider2D>().size = new Vector2(1, 6);
                    trigger.AddComponent<TrigSpawnBlackMan>().hideAIs = new List<Hero> { Body(one.transform.position) };
                }
            };
            SceneManager.sceneLoaded += place;
        }

        static AI Body(Vector3 position)
        {
            var ai = Object.Instantiate(Resources.Load<GameObject>("Client/Character/AIBase"));
            ai.transform.position = position;
            ai.SetActive(false);
            return ai.GetComponent<AI>();
        }

        // the UltimateGame menu's btnStart opens the matching so for a player who has not played the tutorial
        static void OpenTutorial(string level)
        {
            var menu = SparkSingleton<UIManager>.Instance.popMenu<BlackManMatchingMenu>("BlackMenu");
            menu.isForceGuide = true;
            BlackManMatchingMenu.PVELevelName = level;
        }

        [Fact]
        public void Teach01_GuideThenMatchThenRaceToTheEnd_ReportsAndShowsTheResult()
        {
            using (var lobby = new Lobby())
            {
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                PlaceOnLoad("Teach_0_1", false);
                OpenTutorial("Teach_0_1");
                Assert.True(Lobby.Until(() => Lobby.Active("dialog/dialogText") != null && Lobby.Active("clickContinue") != null), Lobby.Errors());
                Assert.Equal("小心黑衣人!躲开他,跑到终点", Lobby.Active("dialog/dialogText").GetComponent<UILabel>().text);
                Lobby.Click("bgCollider");
                Assert.True(Lobby.Until(() => lobby.Record.finishedGuides.Contains(2123)), Lobby.Errors());
                Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Lobby.Errors());
                Assert.True(Lobby.Until(() => Lobby.Active("pvpRewardBg") != null && Lobby.Active("tip") != null, 3000), Lobby.Errors());
                Assert.Equal(1100, lobby.Record.Items.Single(i => i.itemId == 10006).count);
                Lobby.Click("GameResultMenu/blackMask");
                Assert.True(Lobby.Until(() => Lobby.Menu<PVPRankMenuLogic>() != null && Lobby.Active("btnConfirm") != null), Lobby.Errors());
                System.Console.WriteLine("ERRS " + Lobby.Errors() + " scene " + SceneManager.GetActiveScene().name);
                foreach (var t in Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.text != "")) System.Console.WriteLine("LBL " + t.transform.parent.name + "/" + t.name + "=" + t.text);
            }
        }
    }
}
