using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // What a level scene holds (scenes are not written): on the scene's load, the ground, the start point and start
    // trigger, the end point, the level's PVELevelConfig and PVEBattleInit with its AI, as the designer placed them.
    public static class Level
    {
        // the level select's Start on its current level (level 0 for a new player), from the main menu; the race is
        // set up once the hero and the HUD are there
        public static void Enter()
        {
            // The start menu has to be gone before the main menu's buttons are clicked.
            Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
            Lobby.Click("btnPVE");
            Assert.True(Lobby.Until(() => Lobby.Active("LevelInfomation/LevelName") != null
                && Lobby.Active("LevelInfomation/LevelName").GetComponent<UILabel>().text != "" && Lobby.Menu<StoryMenu>() == null), Lobby.Errors());
            Lobby.Click("UnLockLevel");
        }

        // the level's AI start behind the player, or (ahead) near the end
        public static void PlaceOnLoad(string scene, int level, float length = 30f, int ais = 1, bool ahead = false)
        {
            // The handler is declared first so the lambda can remove itself.
            System.Action<Scene, LoadSceneMode> place = null;
            place = (loaded, mode) =>
            {
                // Other scenes, such as a loading scene, are skipped and the handler stays
                // subscribed.
                if (loaded.name != scene) return;
                // It is removed on the first match, so a later load of the same scene gets nothing
                // placed.
                SceneManager.sceneLoaded -= place;
                Place(level, length, ais, ahead);
            };
            SceneManager.sceneLoaded += place;
        }

        static void Place(int level, float length, int ais, bool ahead)
        {
            var ground = new GameObject("Ground");
            ground.tag = "Ground";
            ground.layer = LayerMask.NameToLayer("Ground");
            // The ground is centred at length/2 and is length+20 wide, so it reaches 10 past each
            // end. With length 30 it runs from x -10 to 40, and its top is at y 0.
            ground.transform.position = new Vector3(length / 2, -0.5f, 0);
            ground.AddComponent<BoxCollider2D>().size = new Vector2(length + 20, 1);

            new GameObject("StartPoint").transform.position = new Vector3(0, 0.6f, 0);
            Trigger<StartTrigger>("StartTrigger", 1f);
            Trigger<EndPointCheck>("EndPointCheck", length);

            var heroes = new List<AI>();
            for (int i = 0; i < ais; i++)
            {
                var ai = Object.Instantiate(Resources.Load<GameObject>("Client/Character/AIBase"));
                // With length 30, ahead puts AI 0 at x 27 and AI 1 at 26; behind puts them at -1
                // and -2.
                ai.transform.position = new Vector3(ahead ? length - 3 - i : -1 - i, 0.6f, 0);
                ai.SetActive(false);
                heroes.Add(ai.GetComponent<AI>());
            }

            var go = new GameObject("Level");
            // The object stays inactive while its components are added, so their Awake and
            // OnEnable only run once level and heroes are set.
            go.SetActive(false);
            go.AddComponent<PVELevelConfig>().level = level;
            PVEBattleInit init = go.AddComponent<PVEBattleInit>();
            init.MainTaskHeros = heroes;
            init.StarTaskHeros = new List<AI>();
            go.SetActive(true);
        }

        // a trigger zone of that name at x, with its component
        internal static T Trigger<T>(string name, float x) where T : Component
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, 2, 0);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            // Centred at y 2, the box spans y -1 to 5 and covers anything standing on the ground.
            box.size = new Vector2(1, 6);
            return go.AddComponent<T>();
        }
    }
}
