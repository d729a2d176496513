using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // Pet skills, the kill feed and map mechanisms in a PVE race, each on a level placed as its designer made it.
    [Collection("Engine")]
    public class PetSkillRaceTests
    {
        static string Errors() { return string.Join(" | ", Engine.Errors.Select(e => string.Join("/", e.Split('\n').Take(3))).Distinct()); }

        // the level select's Start on a long level 0 with the AI ahead at aiX, then the race runs
        static Player StartRace(float aiX, System.Action place = null)
        {
            Level.PlaceOnLoad("Map_0_0", 0, 300f);
            System.Action<Scene, LoadSceneMode> onLoad = null;
            onLoad = (scene, mode) =>
            {
                if (scene.name != "Map_0_0") return;
                SceneManager.sceneLoaded -= onLoad;
                Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros[0].transform.position = new Vector3(aiX, 0.6f, 0);
                if (place != null) place();
            };
            SceneManager.sceneLoaded += onLoad;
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

        // the player's lion at five stars rides as Lion2: its skill, once the pet energy is full, roars from the
        // player's seat and stuns the AI beside it
        [Fact]
        public void PetSkill_StunsTheAIBesideThePlayer()
        {
            using (var lobby = new Lobby())
            {
                UserData.Instance.CurrentPet.star = 5;
                lobby.Record.Pets.Single(p => p.configId == UserData.Instance.CurrentPet.configId).star = 5;
                Player hero = StartRace(10);
                AI ai = Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros[0];
                Assert.True(Lobby.Until(() => hero.RunStatus == Hero.HeroRunStatus.Run), Errors());
                hero.Energy = hero.maxEnergy;
                Press("btnSkill");
                Assert.True(Lobby.Until(() => hero.mountCom != null, 300), Errors());
                Assert.IsType<Lion2>(hero.mountCom);
                Assert.True(Lobby.Until(() => Mathf.Abs(ai.transform.position.x - hero.transform.position.x) < 2, 3000), Errors());
                Assert.Equal(Hero.MAX_ENERGY, hero.PetEnergy);
                Press("btnSkill");
                Assert.NotNull(hero.GetComponentInChildren<LionSkill2>());
                Assert.Equal(0f, hero.PetEnergy);
                Assert.True(Lobby.Until(() => ai.GetComponent<StunEffect>() != null, 120), Errors());
                Assert.Null(hero.GetComponent<StunEffect>());
                Assert.False(ai.Controllable);
            }
        }
    }
}
