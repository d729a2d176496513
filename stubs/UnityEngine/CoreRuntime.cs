// Stand-in for Unity's player loop: Time, Debug, Application's log hooks, coroutines and yield instructions,
// and the frame loop that calls the scripts' Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy.
// UnityEngine.Engine is the stand-in's own entry, not Unity API: the host and the tests drive frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        static readonly List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static float fixedAccumulator;
        static bool inFixedStep;

        // Errors and exceptions logged since the last Reset, for tests to look at.
        public static readonly List<string> Errors = new List<string>();

        // Ends every object and sets the clock back to zero.
        public static void Reset()
        {
            for (int pass = 0; pass < 3 && objects.Count > 0; pass++) // and what an OnDestroy creates meanwhile
                foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            scheduled.Clear();
            endOfFrame.Clear();
            Errors.Clear();
            fixedAccumulator = 0f;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            uLink.Network.Reset();
            uLobby.Lobby.Reset();
            uLobbyClient.AccountManager.Reset();
            Networking.NetworkServer.Shutdown();
        }

        // Runs one frame of deltaTime (unscaled) seconds.
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            // what a Start creates starts in the same frame, before the physics step
            for (int round = 0; round < 10 && Behaviours().Any(b => !b.started); round++)
                foreach (Behaviour b in Behaviours().Where(b => !b.started)) CallStart(b);

            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedStep = true;
                Time.BeginFixedStep();
                foreach (Behaviour b in Behaviours()) if (b.started) Call(b, "FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Resume(c => c.kind == WaitKind.Fixed);
                inFixedStep = false;
                Time.EndFixedStep(frameDelta);
            }

            foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            RunInvokes();
            Resume(c => c.frame < Time.frameCount && (c.kind == WaitKind.NextFrame
                || (c.kind == WaitKind.Seconds && Time.time >= c.until)
                || (c.kind == WaitKind.Realtime && Time.realtimeSinceStartup >= c.until)
                || (c.kind == WaitKind.Coroutine && c.waitingOn.done)
                || (c.kind == WaitKind.Async && c.operation.isDone)));
            uLink.Network.Pump();
            uLobby.Lobby.Pump();
            Networking.NetworkServer.Pump();
            foreach (var s in scheduled.Where(s => s.Key <= Time.time).ToList())
            {
                scheduled.Remove(s);
                s.Value();
            }
            foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            Resume(c => c.kind == WaitKind.EndOfFrame);
            ProcessDestroyQueue();
            RunEndOfFrame();
            ProcessDestroyQueue();
        }

        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        // Runs frames until the condition holds; false if it did not within maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3600, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(deltaTime);
            }
            return condition();
        }

        internal static void Schedule(float at, Action action) { scheduled.Add(new KeyValuePair<float, Action>(at, action)); }

        internal static void Register(GameObject go) { if (!objects.Contains(go)) objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToList(); }
        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in objects.ToList())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (c is Behaviour b && b.enabledValue && !b.destroyed) list.Add(b);
            return list;
        }

        // Moves a hierarchy in or out of the scene (prefab assets live outside it and run no scripts).
        internal static void SetAsset(Transform root, bool asset)
        {
            foreach (Transform t in root.SelfAndDescendants())
            {
                t.gameObject.isAsset = asset;
                if (asset) objects.Remove(t.gameObject); else Register(t.gameObject);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b) Activate(b);
        }

        static void Activate(Behaviour b)
        {
            if (!b.awakeCalled)
            {
                b.awakeCalled = true;
                b.gameObject.awakened = true;
                Call(b, "Awake");
            }
            if (b.enabledValue && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                bool reached = true;
                for (Transform u = t; u != go.transform.parentValue && reached; u = u.parentValue) reached = u.gameObject.activeSelfValue;
                if (!reached) continue;
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (!(c is Behaviour b)) continue;
                    if (active) Activate(b);
                    else
                    {
                        Deactivate(b);
                        if (b is MonoBehaviour mb) StopAll(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Activate(b); else Deactivate(b);
        }

        static void CallStart(Behaviour b)
        {
            b.started = true;
            Call(b, "Start");
        }

        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in batch) if (!o.destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = go.transform.SelfAndDescendants().ToList();
                foreach (Transform t in all)
                    if (t.gameObject.activeInHierarchy)
                        foreach (Component c in t.gameObject.components.ToList()) if (c is Behaviour b) Deactivate(b);
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToList())
                    {
                        if (c is Behaviour b && b.awakeCalled) Call(b, "OnDestroy");
                        if (c is MonoBehaviour mb) StopAll(mb);
                        c.destroyed = true;
                    }
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                foreach (Transform t in all)
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (c.gameObject.activeInHierarchy) Deactivate(b);
                    if (b.awakeCalled) Call(b, "OnDestroy");
                }
                if (c is MonoBehaviour mb) StopAll(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // Finds a method by name on the most derived type first, public or not, like Unity's messages.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        static void Call(Component c, string method)
        {
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null || m.GetParameters().Length != 0) return;
            Invoke(c, m, null);
        }

        static object Invoke(Component c, MethodInfo m, object arg)
        {
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && c is MonoBehaviour mb && m.Name != "GetEnumerator")
                    StartCoroutine(mb, routine, m.Name);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // SendMessage: calls the method on every script of the object that has one; true if any had it.
        internal static bool Send(GameObject go, string method, object arg)
        {
            bool received = false;
            foreach (Component c in go.components.ToList())
            {
                if (!(c is Behaviour) || c.destroyed) continue;
                MethodInfo m = FindMethod(c.GetType(), method);
                if (m == null) continue;
                var ps = m.GetParameters();
                if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    Debug.LogError("SendMessage " + method + ": the argument does not match the method's parameter.");
                    continue;
                }
                received = true;
                Invoke(c, m, ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType
                    ? Activator.CreateInstance(ps[0].ParameterType) : arg);
            }
            return received;
        }

        static void RunInvokes()
        {
            foreach (GameObject go in objects.ToList())
                foreach (Component c in go.components.ToList())
                {
                    if (!(c is MonoBehaviour mb) || mb.invokes.Count == 0) continue;
                    foreach (InvokeState i in mb.invokes.ToList())
                    {
                        if (i.cancelled || mb.destroyed) { mb.invokes.Remove(i); continue; }
                        if (i.due > Time.time || !go.activeInHierarchy) continue;
                        if (i.rate >= 0f) i.due += Math.Max(i.rate, 0.0001f); else mb.invokes.Remove(i);
                        MethodInfo m = FindMethod(mb.GetType(), i.method);
                        if (m == null) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + i.method + " couldn't be called.");
                        else Invoke(mb, m, null);
                    }
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var state = new CoroutineState { owner = owner, root = routine, methodName = methodName };
            state.stack.Push(routine);
            state.handle = new Coroutine { state = state };
            owner.coroutines.Add(state);
            coroutines.Add(state);
            Step(state);
            return state.handle;
        }

        static void StopAll(MonoBehaviour mb)
        {
            foreach (CoroutineState c in mb.coroutines) c.stopped = true;
        }

        static void Resume(Func<CoroutineState, bool> ready)
        {
            foreach (CoroutineState c in coroutines.ToList())
            {
                if (c.stopped || c.owner.destroyed) { Finish(c); continue; }
                if (!c.done && ready(c)) Step(c);
            }
        }

        static void Finish(CoroutineState c)
        {
            c.done = true;
            coroutines.Remove(c);
            c.owner.coroutines.Remove(c);
        }

        static void Step(CoroutineState c)
        {
            while (true)
            {
                if (c.stopped) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.stopped) { Finish(c); return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                c.frame = Time.frameCount;
                switch (top.Current)
                {
                    case null: c.kind = WaitKind.NextFrame; return;
                    case WaitForSeconds ws:
                        c.kind = WaitKind.Seconds; c.until = Time.time + ws.seconds; return;
                    case WaitForSecondsRealtime wr:
                        c.kind = WaitKind.Realtime; c.until = Time.realtimeSinceStartup + wr.waitTime; return;
                    case WaitForEndOfFrame _: c.kind = WaitKind.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.kind = inFixedStep ? WaitKind.NextFrame : WaitKind.Fixed; return;
                    case Coroutine other:
                        // one already finished still takes the frame (a loop that waits on one never spins in place)
                        if (other.state.done) { c.kind = WaitKind.NextFrame; return; }
                        c.kind = WaitKind.Coroutine; c.waitingOn = other.state; return;
                    case AsyncOperation op:
                        c.kind = WaitKind.Async; c.operation = op; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: c.kind = WaitKind.NextFrame; return;
                }
            }
        }
    }

    internal enum WaitKind { NextFrame, Seconds, Realtime, EndOfFrame, Fixed, Coroutine, Async }

    internal class CoroutineState
    {
        public MonoBehaviour owner;
        public IEnumerator root;
        public string methodName;
        public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public Coroutine handle;
        public WaitKind kind;
        public float until;
        public int frame;
        public CoroutineState waitingOn;
        public AsyncOperation operation;
        public bool stopped;
        public bool done;
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal CoroutineState state; }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        /// <summary>
        /// keepWaiting is always false here, unlike Unity's, which stays true until waitTime real
        /// seconds have passed. The wait happens only because Engine.Step matches this type before
        /// the general IEnumerator case. There is also no constructor that takes the seconds, as
        /// Unity has.
        /// </summary>
        public override bool keepWaiting { get { return false; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen = () => true;
        public bool isDone { get { return doneWhen(); } }
        /// <summary>
        /// Unity's progress climbs during the load. Here it stays 0 until done, or 0.9 while
        /// allowSceneActivation is false, then jumps to 1.
        /// </summary>
        public float progress { get { return isDone ? 1f : (allowSceneActivation ? 0f : 0.9f); } }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { completed?.Invoke(this); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unity reads the real clock here. This stub only adds each frame's deltaTime argument in
        /// BeginFrame, so no wall time passes between or within frames.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
        internal static void BeginFrame(float dt)
        {
            // the real clock goes on through a long frame; the game clocks stop at maximumDeltaTime
            realtimeSinceStartup += dt;
            dt = Math.Min(dt, maximumDeltaTime);
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        /// <summary>
        /// During fixed steps, Time.time keeps the frame's value here. In Unity, Time.time read
        /// from FixedUpdate gives fixedTime instead.
        /// </summary>
        internal static void BeginFixedStep() { fixedTime += fixedDeltaTime; deltaTime = fixedDeltaTime; }
        internal static void EndFixedStep(float frameDelta) { deltaTime = frameDelta; }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        /// <summary>
        /// The context object is ignored here. Unity uses it to point the log entry at that object
        /// in the editor.
        /// </summary>
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static void Write(LogType type, object message)
        {
            if (!unityLogger.logEnabled) return;
            string text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
            string stack = message is Exception ex ? ex.StackTrace ?? "" : "";
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                Engine.Errors.Add(text + (stack.Length > 0 ? "\n" + stack : ""));
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text + (type == LogType.Exception && stack.Length > 0 ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
    }

    /// <summary>
    /// Unity's ILogger also has logging methods, a log handler and a filterLogType. Here it holds
    /// only logEnabled, which Debug.Write checks before doing anything else.
    /// </summary>
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }
    class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }
}
