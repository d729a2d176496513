using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // What level scenes and prefabs carry in a PVE race: the mount, map mechanisms, level triggers, the race camera
    // and the black-man escape mode, each on a level placed as its designer made it.
    [Collection("Engine")]
    public class MechanismRaceTests
    {
        // the level select's Start on a long level 0, then the race runs
        static Player StartRace(System.Action place = null)
        {
            Level.PlaceOnLoad("Map_0_0", 0, 300f);
            System.Action<Scene, LoadSceneMode> onLoad = null;
            onLoad = (scene, mode) =>
            {
                if (scene.name != "Map_0_0") return;
                SceneManager.sceneLoaded -= onLoad;
                if (place != null) place();
            };
            SceneManager.sceneLoaded += onLoad;
            Level.Enter();
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
            return Player.Instance;
        }

        // a trigger zone the designer placed on the level, from x on for width metres
        static T Zone<T>(float x, float width) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = new Vector3(x + width / 2, 1, 0);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, 3);
            return go.AddComponent<T>();
        }

        // the level's camera rig: CamStartPatrol with its camera and a patrol path back to the start
        static Camera CameraRig()
        {
            var rig = new GameObject("CameraRig");
            rig.SetActive(false);
            Camera cam = new GameObject("Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.SetParent(rig.transform);
            var path = new GameObject("Path");
            for (int i = 0; i < 2; i++)
            {
                new GameObject("" + i).transform.SetParent(path.transform);
                path.transform.GetChild(i).position = new Vector3(20 - i * 20, 2, 0);
            }
            rig.AddComponent<CamStartPatrol>().pathParent = path;
            rig.SetActive(true);
            return cam;
        }

        // with half the energy full the skill button mounts the player's pet (a new player's Lion1): the run power
        // rises, the mount drains the energy and ends, and the power comes back
        [Fact]
        public void Mount_RaisesThePower_DrainsTheEnergy_AndEnds()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace();
                RunMotor motor = hero.GetComponent<RunMotor>();
                Assert.True(Lobby.Until(() => hero.RunStatus == Hero.HeroRunStatus.Run && motor.BasePower > 0), Lobby.Errors());
                float power = motor.BasePower;
                hero.Energy = hero.maxEnergy;
                Lobby.Press("btnSkill");
                Assert.True(Lobby.Until(() => hero.mountCom != null, 300), Lobby.Errors());
                Assert.IsType<Lion1>(hero.mountCom);
                Assert.True(motor.BasePower > power);
                Assert.True(hero.Energy < hero.maxEnergy * 0.75f);
                Assert.True(Lobby.Until(() => hero.mountCom == null && !hero.mounting, 3000), Lobby.Errors());
                Assert.Equal(0f, hero.Energy);
                Assert.Equal(power, motor.BasePower, 3);
            }
        }

        // a speed-up slide on the track pushes the running player past the speed it runs at on plain ground
        [Fact]
        public void SpeedupSlide_CarriesThePlayerFaster()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(() => Zone<SpeedupSlide>(30, 20));
                float ground = 0, slide = 0;
                Assert.True(Lobby.Until(() =>
                {
                    float x = hero.transform.position.x, vx = hero.cachedRigidBody2D.velocity.x;
                    if (x > 20 && x < 30) ground = Mathf.Max(ground, vx);
                    if (x > 30 && x < 50) slide = Mathf.Max(slide, vx);
                    return x > 50;
                }), Lobby.Errors());
                Assert.True(slide > ground * 1.2f, slide + " " + ground);
            }
        }

        // a level trigger fires for the player only, once: TrigToStopRun stops the level's AI when the player enters; then
        // the trigger's next action runs
        [Fact]
        public void LevelTrigger_FiresForThePlayer_AndStopsTheAI()
        {
            using (var lobby = new Lobby())
            {
                TrigToStopRun trig = null;
                bool next = false;
                Player hero = StartRace(() =>
                {
                    trig = Zone<TrigToStopRun>(20, 2);
                    trig.heroAi = Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros.ToArray();
                    trig.NextAction = new EventDelegate(() => next = true);
                });
                AI ai = (AI)trig.heroAi[0];
                Assert.True(Lobby.Until(() => ai.cachedRigidBody2D.velocity.x > 1), Lobby.Errors());
                Assert.True(Lobby.Until(() => hero.transform.position.x > 25), Lobby.Errors());
                Assert.False(ai.CanStand);
                Assert.True(next); // with no delay set, the trigger's next action runs at once
                float x = ai.transform.position.x;
                Assert.True(x < 20); // stopped behind the trigger
                Lobby.Until(() => false, 60);
                Assert.Equal(x, ai.transform.position.x, 1);
                ai.CanStand = true; // set going again, the AI runs through the trigger: it fired once, for the player
                Assert.True(Lobby.Until(() => ai.transform.position.x > 25, 1000), Lobby.Errors());
            }
        }

        // the level's camera rig patrols its path, then, once the player passes the start, follows the player
        [Fact]
        public void RaceCamera_FollowsThePlayerFromTheStart()
        {
            using (var lobby = new Lobby())
            {
                Camera cam = null;
                Player hero = StartRace(() => cam = CameraRig());
                Assert.True(Lobby.Until(() => hero.transform.position.x > 100), Lobby.Errors());
                Assert.NotNull(cam.GetComponent<PlayerCamera>());
                Assert.InRange(cam.transform.position.x - hero.transform.position.x, 2f, 4f); // ahead by PlayerCamera's offset
            }
        }

        // the black-man escape mode: a level trigger spawns the black man waiting ahead and makes the player his
        // runner; the runner comes within his reach and is caught, he takes the catch coins and the race ends lost
        [Fact]
        public void BlackMan_CatchesTheRunner_AndTheRaceIsLost()
        {
            using (var lobby = new Lobby())
            {
                AI black = null;
                Player hero = StartRace(() =>
                {
                    black = Object.Instantiate(Resources.Load<GameObject>("Client/Character/AIBase")).GetComponent<AI>();
                    black.transform.position = new Vector3(40, 0.6f, 0);
                    black.gameObject.SetActive(false);
                    CameraRig();
                    TrigSpawnBlackMan spawn = Zone<TrigSpawnBlackMan>(10, 2);
                    spawn.hideAIs = new System.Collections.Generic.List<Hero> { black };
                    spawn.AIStartRun = false;
                });
                Assert.True(Lobby.Until(() => hero.GetComponent<EscapeRunner>() != null), Lobby.Errors());
                EscapeRunner runner = hero.GetComponent<EscapeRunner>();
                Assert.True(Lobby.Until(() => runner.isCatched, 3000), Lobby.Errors());
                Assert.True(black.GetComponent<EscapeBlackMan>().CoinGot >= 500);
                Assert.True(Lobby.Until(() => Lobby.Menu<LoseMenuLogicPVE>() != null, 3000), Lobby.Errors());
                Assert.Equal(0, lobby.Record.bestLevel);
            }
        }
    }
}
