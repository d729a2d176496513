using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The managers' singletons (found in the scene or created, kept across scene loads) and the downloaded config
    // tables PlayerPrefsManager hands to the config classes.
    [Collection("Engine")]
    public class SparkSingletonTests
    {
        public SparkSingletonTests() { Engine.Reset(); }

        // Like ClientBattleManager: its own Awake asks whether it is the first one.
        class BattleSingleton : SparkSingleton<BattleSingleton>
        {
            public bool wasFirst;
            void Awake() { wasFirst = instance == null; }
        }

        static T Place<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        [Fact]
        public void Singleton_IsTheObjectPlacedInTheScene()
        {
            var placed = Place<PlayerPrefsManager>("Managers");

            Assert.Same(placed, PlayerPrefsManager.Instance);
            Assert.Same(placed, SparkSingleton<PlayerPrefsManager>.instance);
            Assert.Null(GameObject.Find("PlayerPrefsManager"));
        }

        [Fact]
        public void Singleton_IsCreatedWhenMissing_AndKeptAcrossSceneLoads()
        {
            Assert.True(SparkSingleton<PlayerPrefsManager>.instance == null);

            var created = SparkSingleton<PlayerPrefsManager>.Instance;

            Assert.NotNull(created);
            Assert.Equal("PlayerPrefsManager", created.gameObject.name);
            Assert.Same(created, PlayerPrefsManager.Instance);
            Assert.Same(created, Sys.Single<PlayerPrefsManager>());

            var sceneObject = new GameObject("sceneObject");
            SceneManager.LoadScene("Client_Empty");
            Engine.Run(2);

            Assert.True(sceneObject == null);
            Assert.True(created != null);
            Assert.Same(created, PlayerPrefsManager.Instance);
        }

        [Fact]
        public void Singleton_CreatedOneSeesNoInstanceInItsAwake_ALaterOneSeesTheFirst()
        {
            var first = BattleSingleton.Instance;
            var second = Place<BattleSingleton>("another");

            Assert.True(first.wasFirst);
            Assert.False(second.wasFirst);
            Assert.Same(first, BattleSingleton.Instance);
        }

        [Fact]
        public void PlayerPrefsManager_GetCfgFile_ReadsTheDownloadedTable_MissingGivesNullAndAnError()
        {
            string table = "sparkTest_" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(Application.persistentDataPath, "cfg");
            string file = Path.Combine(folder, table + ".json");
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, "{\"10001\":{\"name\":\"gold\"}}");
            try
            {
                Assert.Equal("{\"10001\":{\"name\":\"gold\"}}", SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile(table));
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Null(PlayerPrefsManager.Instance.GetCfgFile(table));
            Assert.Contains(Engine.Errors, e => e.Contains(table));
        }
    }
}
