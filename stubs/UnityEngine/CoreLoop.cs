// Stand-in for the Unity engine's player loop, scenes, coroutines, Invoke, Time, Debug, Application, Resources and
// SceneManager. EngineHost is the host's side: it registers scenes and prefabs and steps the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static int prefabDepth, buildDepth;
        static float fixedAccumulator;
        static int pendingScene = -1;
        static AsyncOperation pendingOperation;
        public static readonly List<string> Log = new List<string>();
        public static bool QuitRequested;
        public static bool EchoLog = true;
        public static int ActiveSceneIndex = -1;
        public static string ActiveSceneName = "";
        public static float FrameTime = 0.02f;
        /// <summary>Raised once a frame before the Update messages (networking stand-ins deliver here).</summary>
        public static event Action BeforeUpdate;
        /// <summary>Raised by Reset: stand-ins clear their static state.</summary>
        public static event Action ResetEvent;

        public static void Reset(string dataDir)
        {
            foreach (GameObject g in objects.ToArray()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); scenes.Clear(); prefabs.Clear();
            prefabDepth = buildDepth = 0; fixedAccumulator = 0; pendingScene = -1; pendingOperation = null;
            Log.Clear(); QuitRequested = false; ActiveSceneIndex = -1; ActiveSceneName = "";
            Time.time = Time.timeSinceLevelLoad = 0; Time.frameCount = 0; Time.deltaTime = FrameTime;
            Application.persistentDataPath = dataDir;
            Directory.CreateDirectory(dataDir);
            ResetEvent?.Invoke();
        }

        public static void RegisterScene(int index, string name, Action build) { scenes[index] = new KeyValuePair<string, Action>(name, build); }
        public static int SceneIndex(string name) { return scenes.Where(s => s.Value.Key == name).Select(s => s.Key).DefaultIfEmpty(-1).First(); }
        public static string SceneName(int index) { return scenes.ContainsKey(index) ? scenes[index].Key : ""; }

        /// <summary>Builds an object kept outside the scene (a prefab) and registers it by name for Resources.Load.</summary>
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            prefabDepth++;
            try { GameObject g = build(); RegisterPrefab(g); return g; } finally { prefabDepth--; }
        }
        public static void RegisterPrefab(GameObject g) { prefabs[g.name] = g; }
        internal static GameObject FindPrefab(string path) { GameObject g; return prefabs.TryGetValue(path.Split('/').Last(), out g) ? g : null; }

        internal static void Add(GameObject g) { if (!g.isPrefab) objects.Add(g); }
        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToArray(); }

        /// <summary>Loads a scene at once (the host's first load); the game loads through SceneManager.</summary>
        public static void LoadScene(int index)
        {
            if (!scenes.ContainsKey(index)) { Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (GameObject g in Live().Where(g => !g.transform.root.gameObject.keep && g.transform.parent == null)) DestroyNow(g);
            coroutines.RemoveAll(c => c.owner.destroyed);
            ActiveSceneIndex = index; ActiveSceneName = scenes[index].Key;
            Time.timeSinceLevelLoad = 0;
            int before = objects.Count;
            buildDepth++;
            try { scenes[index].Value(); } finally { buildDepth--; }
            foreach (GameObject g in objects.Skip(before).ToArray()) Wake(g);
            foreach (GameObject g in Live().Where(g => g.activeInHierarchy))
                foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>()) Call(mb, "OnLevelWasLoaded", index);
        }
        internal static void RequestLoad(int index, AsyncOperation op) { pendingScene = index; pendingOperation = op; }

        internal static void Wake(GameObject g)
        {
            if (g.isPrefab || g.destroyed || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray()) WakeComponent(c);
        }
        internal static void WakeComponent(Component c)
        {
            GameObject g = c.gameObject;
            if (g.isPrefab || buildDepth > 0 || c.destroyed || !g.activeInHierarchy) return;
            if (c is Behaviour b && !b.awoken)
            {
                b.awoken = true;
                if (c is MonoBehaviour mb) { Call(mb, "Awake"); if (b.isEnabled && !mb.destroyed) Call(mb, "OnEnable"); }
            }
        }
        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was == now || g.isPrefab || buildDepth > 0) return;
            foreach (Transform t in g.GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject != g && !t.gameObject.activeSelf) continue;
                foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToArray())
                {
                    if (now && !b.awoken) WakeComponent(b);
                    else if (b.awoken && b.isEnabled && b is MonoBehaviour mb) Call(mb, now ? "OnEnable" : "OnDisable");
                }
            }
            if (!now) coroutines.RemoveAll(c => c.owner.gameObject.destroyed || !c.owner.gameObject.activeInHierarchy);
        }

        internal static MethodInfo Method(Type t, string name, int args)
        {
            Dictionary<string, MethodInfo> cache;
            if (!methodCache.TryGetValue(t, out cache)) methodCache[t] = cache = new Dictionary<string, MethodInfo>();
            string key = name + "/" + args;
            MethodInfo m;
            if (!cache.TryGetValue(key, out m))
            {
                for (Type k = t; k != null && m == null; k = k.BaseType)
                    m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length == args ? 0 : 1)
                        .FirstOrDefault(x => x.GetParameters().Length <= args);
                cache[key] = m;
            }
            return m;
        }
        /// <summary>Calls a message on a behaviour by name, as the engine does; an exception is logged and the loop goes on.</summary>
        public static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Method(mb.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, args.Take(m.GetParameters().Length).ToArray());
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return true;
        }
        /// <summary>Sends a message by name to every active, enabled behaviour in the scene.</summary>
        public static void SendToAll(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.isEnabled && !mb.destroyed && mb.awoken) Call(mb, method, args);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); c.done = true; return c; }
            coroutines.Add(c);
            c.Advance();
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) c.done = true;
        }
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, rate = rate });
        }

        internal static void QueueDestroy(Object o, float t)
        {
            if (t <= 0) o.doomed = true;
            destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject g = o as GameObject;
            if (g != null)
            {
                bool live = g.activeInHierarchy;
                foreach (Component c in g.components.Where(c => !(c is Transform)).ToArray()) DestroyComponent(c, live);
                // Children go after the parent's OnDestroy, which may still detach some to keep them.
                foreach (Transform c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
                g.destroyed = g.transform.destroyed = true;
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c && !(o is Transform)) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.components.Remove(c); }
            else o.destroyed = true;
        }
        static void DestroyComponent(Component c, bool live)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (live && mb.isEnabled) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            coroutines.RemoveAll(x => x.owner == c);
            invokes.RemoveAll(x => x.owner == c);
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
                .Where(b => b.isEnabled && b.awoken && !b.destroyed && !b.doomed && !b.gameObject.doomed).ToArray();
        }
        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.destroyed || mb.doomed || !mb.isEnabled || !mb.gameObject.activeInHierarchy) continue;
                if (message == "Update" && !mb.started) { mb.started = true; Call(mb, "Start"); if (mb.destroyed || !mb.isEnabled) continue; }
                // A behaviour whose Start has not run yet gets no FixedUpdate. Its Start runs
                // later in the same frame, after the fixed steps, so its first FixedUpdate comes a
                // frame later. Unity calls Start before the first FixedUpdate.
                if (message != "FixedUpdate" || mb.started) Call(mb, message);
            }
        }
        static void ResumeCoroutines(Func<object, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && !c.owner.destroyed && c.frame < Time.frameCount && ready(c.waiting)) c.Advance();
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs one frame: fixed steps with physics, Update, coroutines, Invoke, LateUpdate, then destroys and scene loads.</summary>
        public static void Frame()
        {
            if (QuitRequested) return;
            // Every frame advances game time by exactly FrameTime (0.02 by default, so 50 frames
            // per simulated second), where Unity measures the real elapsed time.
            float dt = FrameTime;
            Time.deltaTime = dt; Time.time += dt; Time.timeSinceLevelLoad += dt; Time.frameCount++;
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                ResumeCoroutines(w => w is WaitForFixedUpdate);
                Time.deltaTime = dt;
            }
            BeforeUpdate?.Invoke();
            foreach (MonoBehaviour mb in Running()) if (!mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            Broadcast("Update");
            foreach (Invocation i in invokes.Where(i => i.due <= Time.time + 1e-5f).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.rate >= 0) i.due += i.rate > 0 ? i.rate : dt; else invokes.Remove(i);
                if (!i.owner.destroyed && (i.rate < 0 || i.owner.gameObject.activeInHierarchy)) Call(i.owner, i.method);
            }
            ResumeCoroutines(Coroutine.Ready);
            Broadcast("LateUpdate");
            ResumeCoroutines(w => w is WaitForEndOfFrame);
            foreach (var d in destroyQueue.Where(d => d.Value <= Time.time + 1e-5f).ToArray()) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            if (pendingOperation != null) pendingOperation.Tick();
            if (pendingScene >= 0 && (pendingOperation == null || pendingOperation.ReadyToActivate))
            {
                int s = pendingScene; AsyncOperation op = pendingOperation;
                pendingScene = -1; pendingOperation = null;
                LoadScene(s);
                if (op != null) op.Finish();
            }
        }
        /// <summary>Runs the loop for the given time, or until the game quits.</summary>
        public static void Step(float seconds)
        {
            for (int i = Mathf.CeilToInt(seconds / FrameTime - 1e-4f); i > 0 && !QuitRequested; i--) Frame();
        }
        /// <summary>Steps frames until the condition holds or the time runs out; true when it held.</summary>
        public static bool StepUntil(Func<bool> condition, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds && !QuitRequested; t += FrameTime) { if (condition()) return true; Frame(); }
            return condition();
        }
    }

    internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; internal float? until; public WaitForSeconds(float s) { seconds = s; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; } public override bool keepWaiting { get { return !p(); } } }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> p) { this.p = p; } public override bool keepWaiting { get { return p(); } } }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal int frame;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; stack.Push(routine);
        }
        internal bool Started(IEnumerator e) { return stack.Contains(e); }
        internal static bool Ready(object w)
        {
            if (w == null) return true;
            if (w is WaitForSeconds ws) return Time.time + 1e-5f >= ws.until;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
            PropertyInfo p = w.GetType().GetProperty("isDone");
            return p == null || (bool)p.GetValue(w);
        }
        internal void Advance()
        {
            while (!done && stack.Count > 0)
            {
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = stack.Peek().Current;
                if (y is IEnumerator e && !(y is CustomYieldInstruction)) { stack.Push(e); continue; }
                if (y is WaitForSeconds ws) ws.until = Time.time + ws.seconds;
                waiting = y; frame = Time.frameCount;
                return;
            }
            done = true;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        float ticks;
        bool finished;
        public bool allowSceneActivation = true;
        /// <summary>
        /// Progress follows frames, not loading work. Each frame's Tick adds 0.09, reaching 0.9 on
        /// the tenth frame and holding there. The scene activates once ticks exceed 11, on the
        /// twelfth frame after the request, if allowSceneActivation is true. In Unity, progress
        /// tracks the real load.
        /// </summary>
        public float progress { get { return finished ? 1 : Mathf.Min(0.9f, ticks / 10f * 0.9f); } }
        public bool isDone { get { return finished; } }
        internal bool ReadyToActivate { get { return ticks > 11 && allowSceneActivation; } }
        internal void Tick() { ticks++; }
        internal void Finish() { finished = true; }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message); }
        /// <summary>
        /// Warnings are stored with no mark, so in Log they look the same as plain messages; only
        /// errors and exceptions get a prefix, whereas Unity keeps the three kinds apart.
        /// </summary>
        public static void LogWarning(object message) { Write(message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception ex) { Write("Exception: " + ex); }
        static void Write(object message)
        {
            string s = message == null ? "Null" : message.ToString();
            EngineHost.Log.Add(s);
            if (EngineHost.EchoLog) Console.WriteLine("[log] " + s);
        }
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer, WP8Player, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// The platform starts as Android, isEditor is always false and reachability starts as the
        /// local network, whatever machine runs the code, where Unity reports the real values.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static string identifier = "com.example.carfootball";
        public static bool runInBackground;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-data");
        public static int loadedLevel { get { return EngineHost.ActiveSceneIndex; } }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadLevelAdditiveAsync(EngineHost.SceneIndex(name)); }
        /// <summary>
        /// The load goes through EngineHost.LoadScene, which destroys every root object not kept
        /// across loads. Unlike Unity's additive load, the current scene's objects do not survive.
        /// </summary>
        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            AsyncOperation op = new AsyncOperation();
            EngineHost.RequestLoad(index, op);
            return op;
        }
        /// <summary>
        /// Only logs the link, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Sends OnApplicationQuit and then stops Frame and Step from running further frames. The
        /// process itself keeps running, unlike a Unity player, which exits.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) EngineHost.Call(mb, "OnApplicationQuit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Lookup uses only the last path segment among prefabs registered by name, so folders are
        /// ignored and two prefabs with the same name replace each other. Unity resolves the full
        /// path under a Resources folder.
        /// </summary>
        public static Object Load(string path) { return EngineHost.FindPrefab(path); }
        public static T Load<T>(string path) where T : Object
        {
            GameObject g = EngineHost.FindPrefab(path);
            if (g == null) return null;
            return typeof(Component).IsAssignableFrom(typeof(T)) ? (T)(object)g.GetComponent(typeof(T)) : g as T;
        }
        /// <summary>
        /// The type argument is ignored and the prefab GameObject is returned, where Unity returns
        /// an asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type t) { return Load(path); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get { return EngineHost.SceneName(buildIndex); } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { buildIndex = EngineHost.ActiveSceneIndex }; }
        public static void LoadScene(int index) { EngineHost.RequestLoad(index, null); }
        public static void LoadScene(string name) { LoadScene(Index(name)); }
        public static AsyncOperation LoadSceneAsync(int index) { AsyncOperation op = new AsyncOperation(); EngineHost.RequestLoad(index, op); return op; }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(Index(name)); }
        static int Index(string name)
        {
            int i = EngineHost.SceneIndex(name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }
    }
}
