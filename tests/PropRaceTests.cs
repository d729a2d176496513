using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // Props on the track in a PVE race on a placed level (the player and one AI behind it): prop boxes fill the HUD's
    // slots, the props are used from the HUD, and the effects they put on the heroes take hold and wear off.
    [Collection("Engine")]
    public class PropRaceTests
    {
        // level 0 as PveRaceTests starts it; place() puts the level's prop objects on the scene's load
        static AI StartRace(System.Action<AI> place)
        {
            Level.PlaceOnLoad("Map_0_0", 0, 60f);
            System.Action<Scene, LoadSceneMode> onLoad = null;
            onLoad = (loaded, mode) =>
            {
                if (loaded.name != "Map_0_0") return;
                SceneManager.sceneLoaded -= onLoad;
                place(Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros[0]);
            };
            SceneManager.sceneLoaded += onLoad;
            Level.Enter();
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
            return Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros[0];
        }

        // a trigger on the track at x holding the component T, with the child its code shows and hides
        static T Place<T>(float x) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.layer = LayerMask.NameToLayer("Prop");
            go.transform.position = new Vector3(x, 1, 0);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1, 4);
            new GameObject("box").transform.SetParent(go.transform, false);
            return go.AddComponent<T>();
        }

        // the HUD's buttons answer presses
        // the player's box holds the prop (a new player's one prop: the missile), shown on btnItem
        static void Pick(string icon = "propMissile1")
        {
            Assert.True(Lobby.Until(() => Lobby.Active("btnItem/" + icon) != null, 3000), Lobby.Errors());
            Assert.Equal(icon, Player.Instance.CurrentProp[0].GetType().Name);
            Lobby.Until(() => false, 60);
        }

        [Fact]
        public void PropBox_FillsTheSlotAndComesBack_AndTheMissileHitsTheAI_UntilItWearsOff()
        {
            using (var lobby = new Lobby())
            {
                PickupProp box = null;
                AI ai = StartRace(_ => box = Place<PickupProp>(6f));
                Assert.True(Lobby.Until(() => !box.transform.GetChild(0).gameObject.activeSelf, 3000), Lobby.Errors()); // the box hides
                Pick();
                Assert.True(Lobby.Until(() => box.transform.GetChild(0).gameObject.activeSelf, 120), Lobby.Errors()); // and comes back
                float stamina = ai.Stamina;
                Lobby.Press("btnItem");
                Assert.Null(Player.Instance.CurrentProp[0]);
                Assert.True(Lobby.Until(() => ai.GetComponent<MissileHitEffect1>() != null, 600), Lobby.Errors());
                Assert.False(ai.Controllable);
                Assert.True(ai.Stamina < stamina);
                Assert.True(Lobby.Until(() => ai.GetComponent<MissileHitEffect1>() == null && ai.Controllable, 600), Lobby.Errors());
            }
        }

        // the missile knocks out an AI with little stamina left; it revives with its stamina back
        [Fact]
        public void Missile_KnocksOutAnAIWithLittleStamina_ThatRevives()
        {
            using (var lobby = new Lobby())
            {
                AI ai = StartRace(_ => Place<PickupProp>(6f));
                Pick();
                ai.Stamina = 1;
                Lobby.Press("btnItem");
                Assert.True(Lobby.Until(() => ai.GetComponent<DieEffect>() != null, 600), Lobby.Errors());
                Assert.True(Lobby.Until(() => ai.GetComponent<DieEffect>() == null, 1200), Lobby.Errors());
                Assert.Equal(ai.heroAttr.MaxStamina, ai.Stamina);
                Assert.True(ai.Controllable);
            }
        }

        // a player who carries the shield alone raises it from the HUD as the AI's missile (from its own box) flies
        [Fact]
        public void Shield_BlocksTheAIsMissile()
        {
            using (var lobby = new Lobby())
            {
                UserData.Instance.Props.Single(p => p.propCfg == 1070).unlocked = true;
                UserData.Instance.prop0 = 0;
                UserData.Instance.prop6 = 1070;
                AI ai = StartRace(a =>
                {
                    a.heroAttr._battlePropId[0] = 1010; // the level's AI carries the missile
                    Place<PickupProp>(6f);
                    Place<PickupProp>(8f).CanPlayerTrig = false;
                });
                Pick("propShield1");
                float stamina = Player.Instance.Stamina;
                Assert.True(Lobby.Until(() => Object.FindObjectOfType<AutoTrackHero>() != null, 600), Lobby.Errors());
                Lobby.Until(() => false, 30);
                Lobby.Press("btnItem");
                Assert.NotNull(Player.Instance.GetComponent<ShieldEffect1>());
                Assert.True(Lobby.Until(() => Object.FindObjectOfType<AutoTrackHero>() == null, 600), Lobby.Errors());
                Assert.Null(Player.Instance.GetComponent<MissileHitEffect1>());
                Assert.Equal(stamina, Player.Instance.Stamina);
            }
        }

        // a player who carries the level-2 (purple) shield: when it blocks the AI's missile, the player runs faster for a while
        [Fact]
        public void PurpleShield_SpeedsThePlayerUpForAWhile_WhenItBlocks()
        {
            using (var lobby = new Lobby())
            {
                UserData.Instance.Props.Add(new PropData { propCfg = 1071, unlocked = true });
                UserData.Instance.prop0 = 0;
                UserData.Instance.prop6 = 1071;
                StartRace(a =>
                {
                    a.heroAttr._battlePropId[0] = 1010; // the level's AI carries the missile
                    Place<PickupProp>(6f);
                    Place<PickupProp>(8f).CanPlayerTrig = false;
                });
                Pick("propShield2");
                RunMotor motor = Player.Instance.GetComponent<RunMotor>();
                float power = motor.Power;
                Assert.True(Lobby.Until(() => Object.FindObjectOfType<AutoTrackHero>() != null, 600), Lobby.Errors());
                Lobby.Until(() => false, 30);
                Lobby.Press("btnItem");
                Assert.True(Lobby.Until(() => Player.Instance.GetComponent<Shield2SpeedUp>() != null, 600), Lobby.Errors());
                Assert.True(motor.Power > power);
                Assert.True(Lobby.Until(() => Player.Instance.GetComponent<Shield2SpeedUp>() == null, 600), Lobby.Errors());
                Assert.Equal(power, motor.Power, 3);
            }
        }

        // a player who unlocked the morph and carries it alone: the AI turns into a sheep that cannot use props, and turns back
        [Fact]
        public void Morph_TakesHold_AndWearsOff()
        {
            using (var lobby = new Lobby())
            {
                UserData.Instance.Props.Single(p => p.propCfg == 1020).unlocked = true;
                UserData.Instance.prop0 = 0;
                UserData.Instance.prop1 = 1020;
                AI ai = StartRace(_ => Place<PickupProp>(6f));
                Pick("propMorph1");
                Lobby.Press("btnItem");
                Assert.True(Lobby.Until(() => ai.GetComponent<MorphEffect1>() != null, 300), Lobby.Errors());
                Assert.False(ai.CanUseItem);
                Assert.True(Lobby.Until(() => Lobby.Active("change/Sheep") != null, 120), Lobby.Errors()); // the AI's pad shows the sheep
                Assert.True(Lobby.Until(() => ai.GetComponent<MorphEffect1>() == null && Lobby.Active("change/Sheep") == null, 1200), Lobby.Errors());
            }
        }

        // the level's AI carries the robot and gets it from a box of its own: the robot runs ahead and knocks the player
        [Fact]
        public void AIsRobot_RunsAhead_AndPushesThePlayer()
        {
            using (var lobby = new Lobby())
            {
                StartRace(a =>
                {
                    a.heroAttr._battlePropId[PropConfigData.BaseId2StoreIndex(1050)] = 1050;
                    Place<PickupProp>(8f).CanPlayerTrig = false;
                });
                Assert.True(Lobby.Until(() => Object.FindObjectOfType<Robot>() != null, 600), Lobby.Errors());
                Assert.True(Lobby.Until(() => Player.Instance.GetComponent<PushEffect1>() != null, 600), Lobby.Errors());
            }
        }

        // a player who carries the speed-up alone runs with more power for a while
        [Fact]
        public void SpeedUp_PushesThePlayerHarder_UntilItWearsOff()
        {
            using (var lobby = new Lobby())
            {
                UserData.Instance.Props.Single(p => p.propCfg == 1060).unlocked = true;
                UserData.Instance.prop0 = 0;
                UserData.Instance.prop5 = 1060;
                StartRace(_ => Place<PickupProp>(6f));
                Pick("propSpeed1");
                RunMotor motor = Player.Instance.GetComponent<RunMotor>();
                float power = motor.Power;
                Lobby.Press("btnItem");
                Assert.NotNull(Player.Instance.GetComponent<SpeedUpEffect1>());
                Assert.True(motor.Power > power);
                Assert.True(Lobby.Until(() => Player.Instance.GetComponent<SpeedUpEffect1>() == null, 1200), Lobby.Errors());
                Assert.Equal(power, motor.Power, 3);
            }
        }

        [Fact]
        public void EnergyBall_RaisesTheBar()
        {
            using (var lobby = new Lobby())
            {
                StartRace(_ =>
                {
                    var ball = Place<PickupEnergy>(6f);
                    ball.addEnergyPercent = 0.3f;
                    ball.transform.SetParent(new GameObject("EnergyBall").transform, true);
                });
                float energy = Player.Instance.Energy;
                Assert.True(Lobby.Until(() => Player.Instance.Energy > energy, 3000), Lobby.Errors());
                Assert.True(Lobby.Until(() => GameObject.Find("EnergyBall") == null, 300), Lobby.Errors());
            }
        }
    }
}
