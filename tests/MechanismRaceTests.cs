using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // What level scenes and prefabs carry in a PVE race: the mount, map mechanisms, level triggers, the race camera
    // and the black-man escape mode, each on a level placed as its designer made it.
    [Collection("Engine")]
    public class MechanismRaceTests
    {
        static string Errors() { return string.Join(" | ", Engine.Errors.Select(e => string.Join("/", e.Split('\n').Take(3))).Distinct()); }

        // the level select's Start on a long level 0, then the race runs
        static Player StartRace(System.Action place = null)
        {
            Level.PlaceOnLoad("Map_0_0", 0, 300f);
            Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
            Lobby.Click("btnPVE");
            Assert.True(Lobby.Until(() => Lobby.Active("LevelInfomation/LevelName") != null
                && Lobby.Active("LevelInfomation/LevelName").GetComponent<UILabel>().text != "" && Lobby.Menu<StoryMenu>() == null), Errors());
            Lobby.Click("UnLockLevel");
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Errors());
            return Player.Instance;
        }

        static void Press(string name)
        {
            UICamera.Notify(Lobby.Active(name), "OnPress", true);
            UICamera.Notify(Lobby.Active(name), "OnPress", false);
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
                Assert.True(Lobby.Until(() => hero.RunStatus == Hero.HeroRunStatus.Run && motor.BasePower > 0), Errors());
                float power = motor.BasePower;
                hero.Energy = hero.maxEnergy;
                Press("btnSkill");
                Assert.True(Lobby.Until(() => hero.mountCom != null, 300), Errors());
                Assert.IsType<Lion1>(hero.mountCom);
                Assert.True(motor.BasePower > power);
                Assert.True(hero.Energy < hero.maxEnergy * 0.75f);
                Assert.True(Lobby.Until(() => hero.mountCom == null && !hero.mounting, 3000), Errors());
                Assert.Equal(0f, hero.Energy);
                Assert.Equal(power, motor.BasePower, 3);
            }
        }
    }
}
