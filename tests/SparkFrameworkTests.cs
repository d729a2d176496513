/*
 * Exercises two event buses and ConfigTool. On the SparkNotification bus, events are posted under
 * a key and the handler is picked by the method name given at post time. On the NotificationCenter
 * bus, observers are called by the notification's name. Each test places small MonoBehaviours and
 * runs one Engine.Frame so their Start methods register before anything is posted. A post made
 * before that frame would find no listeners. Assertions read what the handlers recorded and
 * Engine.Errors, where errors reported during the run show up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The Spark framework the jobs rest on: the two event buses and the config text (the singletons: SparkSingletonTests).
    [Collection("Engine")]
    public class SparkFrameworkTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test and
        /// keeps listeners and errors from leaking between them.
        /// </summary>
        public SparkFrameworkTests() { Engine.Reset(); }

        // A HUD piece as the battle menus write them: it registers in Start and handles by method name.
        class FinishBoard : MonoBehaviour
        {
            public readonly List<SparkEvent> finishes = new List<SparkEvent>();
            public int triggerStarts;

            void Start()
            {
                // Listeners are registered by key only. The method that runs is named at post
                // time, so one listener can serve several keys.
                SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
                SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
            }

            public void onPlayerFinishGame(SparkEvent e) { finishes.Add(e); }
            /// <summary>
            /// This handler is private and takes no parameter. The second test shows it is still
            /// called, without the event.
            /// </summary>
            void onPlayerTriggerStart() { triggerStarts++; }
        }

        // Has a handler of the same name but listens to another key.
        class DeathBoard : MonoBehaviour
        {
            public int calls;
            void Start() { SparkNotification.Instance.AddListener(this, EvtType.OnPlayerDie); }
            /// <summary>
            /// The handler has the same name as FinishBoard's, but the listener is registered under
            /// OnPlayerDie. The first test expects 0 calls, which shows the key, not the method
            /// name, selects who is called.
            /// </summary>
            public void onPlayerFinishGame(SparkEvent e) { calls++; }
        }

        // Buffs declare the handler in the base class and override it.
        class BuffBase : MonoBehaviour
        {
            public readonly List<string> log = new List<string>();
            /// <summary>
            /// The registration lives in the base class's Start, so SpeedBuff inherits it without
            /// declaring its own.
            /// </summary>
            void Start() { SparkNotification.Instance.AddListener(this, "effectAdded"); }
            public virtual void onEffectAdd(SparkEvent e) { log.Add("base"); }
        }

        class SpeedBuff : BuffBase
        {
            /// <summary>
            /// The override is the one that runs: posting with arg 5 logs "speed 5" and never
            /// "base".
            /// </summary>
            public override void onEffectAdd(SparkEvent e) { log.Add("speed " + e.arg); }
        }

        class Thrower : MonoBehaviour
        {
            void Start() { SparkNotification.Instance.AddListener(this, "effectAdded"); }
            /// <summary>
            /// This handler always throws. The third test expects the exception's message in
            /// Engine.Errors while the buff's handler still runs.
            /// </summary>
            public void onEffectAdd(SparkEvent e) { throw new InvalidOperationException("broken handler"); }
        }

        // A battle HUD piece on the second bus: private handlers named after the notification.
        class StaminaBar : MonoBehaviour
        {
            public readonly List<Notification> received = new List<Notification>();
            void Start() { NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange"); }
            void OnStaValueChange(Notification e) { received.Add(e); }
        }

        class SkillBar : MonoBehaviour
        {
            public int calls;
            void Start() { NotificationCenter.DefaultCenter().AddObserver(this, "OnSkillValueChange"); }
            void OnSkillValueChange(Notification e) { calls++; }
            /// <summary>
            /// SkillBar has a handler named OnStaValueChange but observes only OnSkillValueChange,
            /// so posting OnStaValueChange leaves calls at 0.
            /// </summary>
            void OnStaValueChange(Notification e) { calls++; }
        }

        /// <summary>
        /// This component is empty and serves only as a sender.
        /// </summary>
        class Poster : MonoBehaviour { }

        static T Place<T>(string name) where T : Component
        {
            // Each call creates a new GameObject. The component's Start runs on the next engine
            // frame, not here.
            return new GameObject(name).AddComponent<T>();
        }

        [Fact]
        public void PostEvent_CallsTheNamedMethodWithTheEvent_OnlyOnListenersOfThatKey()
        {
            var board = Place<FinishBoard>("board");
            var deaths = Place<DeathBoard>("deaths");
            var sender = Place<Poster>("player");
            // This single frame runs the Start methods so the listeners are registered before the
            // post.
            Engine.Frame(1f / 60f);

            sender.PostEvent(EvtType.OnPlayerFinishGame, "onPlayerFinishGame", 2);

            Assert.Single(board.finishes);
            Assert.Same(sender, board.finishes[0].sender);
            Assert.Equal(2, board.finishes[0].arg);
            Assert.Equal(0, deaths.calls);
            Assert.Equal(0, board.triggerStarts);
        }

        [Fact]
        public void PostEvent_CallsAMethodThatTakesNothing_WithoutTheEvent()
        {
            var board = Place<FinishBoard>("board");
            var sender = Place<Poster>("level");
            Engine.Frame(1f / 60f);

            SparkNotificationExtension.PostEvent(sender, "onPlayerTriggerStart", "onPlayerTriggerStart");
            // The post is sent once without the argument and once with an explicit null. Both
            // reach the parameterless handler, so triggerStarts ends at 2.
            SparkNotificationExtension.PostEvent(sender, "onPlayerTriggerStart", "onPlayerTriggerStart", null);

            Assert.Equal(2, board.triggerStarts);
            Assert.Empty(board.finishes);
        }

        [Fact]
        public void PostEvent_ReachesTheOverride_AndOneBrokenHandlerDoesNotStopTheOthers()
        {
            var thrower = Place<Thrower>("broken");
            var buff = Place<SpeedBuff>("buff");
            Engine.Frame(1f / 60f);

            // The thrower is itself a listener on the key it posts, so its own broken handler is
            // among those called.
            thrower.PostEvent("effectAdded", "onEffectAdd", 5);

            Assert.Equal(new[] { "speed 5" }, buff.log);
            Assert.Contains(Engine.Errors, e => e.Contains("broken handler"));
        }

        [Fact]
        public void PostEvent_SkipsListenersWhoseObjectWasDestroyed()
        {
            var board = Place<FinishBoard>("board");
            var sender = Place<Poster>("player");
            Engine.Frame(1f / 60f);
            UnityEngine.Object.Destroy(board.gameObject);
            // Unity's Destroy takes effect only after the current frame, so this extra frame is
            // needed before the post.
            Engine.Frame(1f / 60f);

            sender.PostEvent(EvtType.OnPlayerFinishGame, "onPlayerFinishGame", 1);

            Assert.Empty(board.finishes);
            // No errors means the destroyed listener was skipped rather than called and failing.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NotificationCenter_CallsObserversOfTheName_WithSenderNameAndData()
        {
            var stamina = Place<StaminaBar>("stamina");
            var skill = Place<SkillBar>("skill");
            var hero = Place<Poster>("hero");
            Engine.Frame(1f / 60f);

            // The extension-method form is used here, while the static form is used below. Both
            // must deliver the sender, the name and the data.
            hero.postNotification("OnStaValueChange", 0.5f);

            Assert.Single(stamina.received);
            Assert.Same(hero, stamina.received[0].sender);
            Assert.Equal("OnStaValueChange", stamina.received[0].name);
            Assert.Equal(0.5f, stamina.received[0].data);
            Assert.Equal(0, skill.calls);

            SparkExtensions.postNotification(hero, "OnSkillValueChange", 3f);
            Assert.Equal(1, skill.calls);
            // The second post went only to SkillBar, so StaminaBar still has a single
            // notification.
            Assert.Single(stamina.received);
        }

        [Fact]
        public void ConfigTool_ReadsTheTableFromTheConfigFolder_MissingGivesNullAndAnError()
        {
            // A unique table name per run keeps this test from reading a leftover file or
            // colliding with another test.
            string name = "sparkTest_" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(AppContext.BaseDirectory, "Config");
            string file = Path.Combine(folder, name + ".json");
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, "{\"1\":{\"id\":1}}");
            try
            {
                Assert.Equal("{\"1\":{\"id\":1}}", ConfigTool.GetConfigText(name));
                Assert.Equal("{\"1\":{\"id\":1}}", ConfigTool.GetFileText(file));
            }
            finally
            {
                // Deleting the file in finally cleans up even when an assert fails. The null check
                // below also relies on the file being gone.
                File.Delete(file);
            }

            Assert.Null(ConfigTool.GetConfigText(name));
            // The error logged for a missing table contains the table's name.
            Assert.Contains(Engine.Errors, e => e.Contains(name));
        }

        [Fact]
        public void ConfigTool_ReloadRunsEachRegisteredReloadOnce()
        {
            string name = "sparkTest_" + Guid.NewGuid().ToString("N");
            int reloads = 0;
            Action reload = () => reloads++;
            ConfigTool.AddReloadFun(name, reload);
            // The same name and delegate are registered twice. Reload then runs it once, so the
            // duplicate registration collapses into one.
            ConfigTool.AddReloadFun(name, reload);

            ConfigTool.Reload(name);

            Assert.Equal(1, reloads);
        }
    }
}
