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
        // the level select's Start on a long level 0 with the AI ahead at aiX, then the race runs
        static Player StartRace(float aiX, System.Action place = null)
        {
            Level.PlaceOnLoad("Map_0_0", 0, 300f);
            System.Action<Scene, LoadSceneMode> onLoad = null;
            onLoad = (scene, mode) =>
            {
                if (scene.name != "Map_0_0") return;
                SceneManager.sceneLoaded -= onLoad;
                // Placed in the load handler, before the race starts.
                Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros[0].transform.position = new Vector3(aiX, 0.6f, 0);
                if (place != null) place();
            };
            SceneManager.sceneLoaded += onLoad;
            Level.Enter();
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
            return Player.Instance;
        }

        // the player's lion at five stars rides as Lion2: its skill, once the pet energy is full, roars from the
        // player's seat and stuns the AI beside it
        [Fact]
        public void PetSkill_StunsTheAIBesideThePlayer()
        {
            using (var lobby = new Lobby())
            {
                // Five stars in both records, so the mount is Lion2.
                UserData.Instance.CurrentPet.star = 5;
                lobby.Record.Pets.Single(p => p.configId == UserData.Instance.CurrentPet.configId).star = 5;
                Player hero = StartRace(10);
                AI ai = Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros[0];
                Assert.True(Lobby.Until(() => hero.RunStatus == Hero.HeroRunStatus.Run), Lobby.Errors());
                hero.Energy = hero.maxEnergy;
                Lobby.Press("btnSkill");
                Assert.True(Lobby.Until(() => hero.mountCom != null, 300), Lobby.Errors());
                Assert.IsType<Lion2>(hero.mountCom);
                // Waits until the AI is within 2 metres, beside the player.
                Assert.True(Lobby.Until(() => Mathf.Abs(ai.transform.position.x - hero.transform.position.x) < 2, 3000), Lobby.Errors());
                Assert.Equal(Hero.MAX_ENERGY, hero.PetEnergy);
                Lobby.Press("btnSkill");
                // The second press, while riding, uses the pet skill.
                Assert.NotNull(hero.GetComponentInChildren<LionSkill2>());
                Assert.Equal(0f, hero.PetEnergy);
                Assert.True(Lobby.Until(() => ai.GetComponent<StunEffect>() != null, 120), Lobby.Errors());
                // The roar stuns only others, never the player himself.
                Assert.Null(hero.GetComponent<StunEffect>());
                Assert.False(ai.Controllable);
            }
        }

        // the player's missile knocks out the worn-down AI ahead: the kill feed shows who knocked out whom
        [Fact]
        public void KillFeed_ShowsThePlayerKnockingOutTheAI()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(10);
                AI ai = Object.FindObjectOfType<PVEBattleInit>().MainTaskHeros[0];
                Assert.True(Lobby.Until(() => hero.RunStatus == Hero.HeroRunStatus.Run), Lobby.Errors());
                // One stamina left, so a single missile knocks the AI out.
                ai.Stamina = 1; // worn down by earlier hits
                Assert.NotNull(hero.trySetProp(1010)); // a missile from a prop box
                // The result is ignored; these 120 frames let the missile pick its target.
                Lobby.Until(() => false, 120); // the missile picks its target
                Lobby.Press("btnItem");
                Assert.True(Lobby.Until(() => ai.GetComponent<DieEffect>() != null, 600), Lobby.Errors());
                Assert.True(Lobby.Until(() => Lobby.Active("KillInfo/KoBar") != null, 60), Lobby.Errors());
                DisFightInformation feed = Lobby.Active("KoBar").GetComponent<DisFightInformation>();
                // The feed shows at most five characters of a name; Min keeps a shorter AI name
                // whole.
                Assert.Equal(UserData.Instance.name.Substring(0, 5), feed.attackerLabel.text);
                Assert.Equal(ai.AIName.Substring(0, System.Math.Min(5, ai.AIName.Length)), feed.victimLabel.text);
                Assert.Equal("击倒了", feed.m_killOrCatch.text);
            }
        }

        // a prop crate on the track: the mounted player's pet crashes through it and it breaks
        [Fact]
        public void CrashBox_BreaksUnderTheMountedPlayer()
        {
            using (var lobby = new Lobby())
            {
                CrashBox box = null;
                // The AI starts behind the player, out of the way of the crate.
                Player hero = StartRace(-2, () =>
                {
                    box = new GameObject("CrashBox").AddComponent<CrashBox>();
                    box.transform.position = new Vector3(40, 0.5f, 0);
                    box.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
                });
                Assert.True(Lobby.Until(() => hero.RunStatus == Hero.HeroRunStatus.Run), Lobby.Errors());
                hero.Energy = hero.maxEnergy;
                Lobby.Press("btnSkill");
                Assert.True(Lobby.Until(() => hero.mountCom != null, 300), Lobby.Errors());
                // Moved only after mounting, so the player is still riding when he reaches it.
                box.transform.position = new Vector3(hero.transform.position.x + 4, 0.5f, 0); // just ahead of the ride
                Assert.True(Lobby.Until(() => hero.transform.position.x > box.transform.position.x, 3000), Lobby.Errors());
                Assert.NotNull(hero.mountCom);
                // The collider is turned off or the box is already gone before it is destroyed.
                Assert.True(Lobby.Until(() => box == null || !box.GetComponent<BoxCollider2D>().enabled, 120), Lobby.Errors());
                Assert.True(Lobby.Until(() => box == null, 120), Lobby.Errors());
            }
        }

        // a temporary ground under the player's feet stays past its time while the player stands on it, and goes
        // once the player has run off it
        [Fact]
        public void TempGround_WaitsForThePlayerToLeave()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(-2);
                Assert.True(Lobby.Until(() => hero.RunStatus == Hero.HeroRunStatus.Run && hero.transform.position.x > 5), Lobby.Errors());
                // The ground spans 15 metres, from the player's place to end; its centre sits 7.5
                // metres before end.
                float end = hero.transform.position.x + 15;
                var go = new GameObject("TempGround");
                // On the Ground layer, so the player can stand on it.
                go.layer = LayerMask.NameToLayer("Ground");
                // Half a metre thick at y = -0.25, its top is at 0.
                go.transform.position = new Vector3(end - 7.5f, -0.25f, 0);
                go.AddComponent<BoxCollider2D>().size = new Vector2(15, 0.5f);
                TempGround ground = go.AddComponent<TempGround>();
                ground.AutoDestroyTime = 0.5f;
                // The result is ignored; after these 40 frames the half-second time has passed
                // while the player is still on the ground.
                Lobby.Until(() => false, 40);
                Assert.True(hero.transform.position.x < end);
                Assert.True(ground != null); // past its time
                Assert.True(Lobby.Until(() => ground == null, 1000), Lobby.Errors());
                Assert.True(hero.transform.position.x > end);
            }
        }
    }
}
