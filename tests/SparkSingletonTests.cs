/*
 * Checks SparkSingleton<T>. When no instance exists, Instance creates a GameObject named after the
 * type, and that object survives a scene load that destroys the other objects. A second component
 * of the type added later does not replace the first. The engine is reset before each test so the
 * static instance starts out null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The managers' singletons: created when missing, kept across scene loads, the first one kept.
    [Collection("Engine")]
    public class SparkSingletonTests
    {
        public SparkSingletonTests() { Engine.Reset(); }

        // Like ClientBattleManager: its own Awake asks whether it is the first one.
        class BattleSingleton : SparkSingleton<BattleSingleton>
        {
            public bool wasFirst;
            /// <summary>
            /// AddComponent runs Awake immediately, so wasFirst is true only if the static instance
            /// was still null at that moment.
            /// </summary>
            void Awake() { wasFirst = instance == null; }
        }

        [Fact]
        public void Singleton_IsCreatedWhenMissing_AndKeptAcrossSceneLoads()
        {
            // The test uses == null rather than Assert.Null because Unity overloads == so that
            // destroyed objects compare equal to null.
            Assert.True(SparkSingleton<PlayerPrefsManager>.instance == null);

            var created = SparkSingleton<PlayerPrefsManager>.Instance;

            Assert.NotNull(created);
            Assert.Equal("PlayerPrefsManager", created.gameObject.name);

            var sceneObject = new GameObject("sceneObject");
            SceneManager.LoadScene("Client_Empty");
            // The scene load completes on a later frame, hence the two frames before checking.
            Engine.Run(2);

            Assert.True(sceneObject == null);
            Assert.True(created != null);
            Assert.Same(created, PlayerPrefsManager.Instance);
        }

        [Fact]
        public void Singleton_CreatedOneSeesNoInstanceInItsAwake_ALaterOneSeesTheFirst()
        {
            var first = BattleSingleton.Instance;
            // This AddComponent runs Awake while Instance is already set, so the second component
            // sees the first.
            var second = new GameObject("another").AddComponent<BattleSingleton>();

            Assert.True(first.wasFirst);
            Assert.False(second.wasFirst);
            Assert.Same(first, BattleSingleton.Instance);
        }
    }
}
