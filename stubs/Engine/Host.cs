// Stand-in for the Unity engine's player loop: the host program that owns the scene, runs each
// frame (Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy) and
// loads scenes. Unity loads scenes from its own files; here a scene is a builder registered by the
// program that hosts the scripts (see example/). Written from the game scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_pendingAwake = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_destroy = new List<(Object, float)>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_defer;
        static string s_pendingScene;

        /// <summary>Seconds of game time that one frame advances.</summary>
        public static float FrameTime = 0.02f;
        public static string ActiveScene { get; private set; } = "";
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;

        /// <summary>Destroys every object and clears time, scenes stay registered.</summary>
        public static void Reset()
        {
            foreach (var g in Roots.ToArray()) DestroyNow(g);
            Objects.Clear(); Roots.Clear(); s_pendingAwake.Clear(); s_toStart.Clear(); s_destroy.Clear();
            s_defer = 0; s_pendingScene = null; ActiveScene = ""; QuitRequested = false;
            Time.Reset();
        }

        public static void LoadScene(string name)
        {
            // An unregistered name throws here, whereas Unity's SceneManager.LoadScene logs an
            // error and loads nothing.
            if (!s_scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            s_pendingScene = name;
        }

        /// <summary>Loads a scene at once, as the first scene of the program.</summary>
        public static void LoadSceneNow(string name)
        {
            LoadScene(name);
            ProcessSceneLoad();
        }

        static void ProcessSceneLoad()
        {
            if (s_pendingScene == null) return;
            var name = s_pendingScene; s_pendingScene = null;
            foreach (var g in Roots.ToArray()) if (!g.m_keep) DestroyNow(g);
            ActiveScene = name;
            BeginDefer();
            s_scenes[name]();
            EndDefer();
            int index = s_scenes.Keys.ToList().IndexOf(name);
            // The index passed to OnLevelWasLoaded is the scene's position in the key order of the
            // registered scenes, where Unity passes the scene's build index.
            foreach (var b in AllBehaviours()) Call(b, "OnLevelWasLoaded", index);
        }

        public static void Frame()
        {
            Time.Advance(FrameTime);
            Input.NextFrame();
            ProcessSceneLoad();
            RunStarts();
            // deltaTime and fixedDeltaTime are always FrameTime, and FixedUpdate runs exactly once
            // per frame, whereas Unity measures the real frame length and may run FixedUpdate zero
            // or several times in one frame.
            Time.deltaTime = Time.fixedDeltaTime = FrameTime;
            foreach (var b in AllBehaviours()) Call(b, "FixedUpdate");
            Physics.Step();
            foreach (var b in AllBehaviours()) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var b in AllBehaviours()) Call(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in s_destroy.Where(d => d.time <= Time.time).ToList()) { s_destroy.Remove(d); DestroyNow(d.obj); }
        }


        /// <summary>Runs frames until the condition holds; false when the game time limit passes first.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                if (Time.time > end) return false;
                Frame();
                System.Threading.Thread.Sleep(0);
            }
            return true;
        }

        internal static void Register(GameObject g)
        {
            Objects.Add(g);
            if (g.transform.parent == null) Roots.Add(g);
        }
        internal static void RegisterClone(GameObject g) => Objects.Add(g);
        internal static void Unregister(GameObject g) { Objects.Remove(g); Roots.Remove(g); }
        internal static void AddRoot(GameObject g) { if (!Roots.Contains(g)) Roots.Add(g); }

        internal static IEnumerable<MonoBehaviour> AllBehaviours() =>
            Objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.ToArray())
                .OfType<MonoBehaviour>().Where(b => b.m_enabled && b.m_awoken && !b.m_destroyed);

        internal static IEnumerable<Object> AllActive(Type t) =>
            Objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.ToArray())
                .Where(c => !c.m_destroyed && t.IsInstanceOfType(c) && (!(c is Behaviour b) || b.m_enabled)).Cast<Object>()
                .Concat(t == typeof(GameObject) ? Objects.Where(g => g.activeInHierarchy) : Enumerable.Empty<Object>());

        public static void BeginDefer() => s_defer++;
        public static void EndDefer()
        {
            if (--s_defer > 0) return;
            var list = s_pendingAwake.ToArray(); s_pendingAwake.Clear();
            foreach (var b in list) if (!b.m_destroyed && !b.m_awoken) DoAwake(b);
        }

        internal static void Awake(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (s_defer > 0) s_pendingAwake.Add(b); else DoAwake(b);
        }
        static void DoAwake(MonoBehaviour b)
        {
            if (b.gameObject.m_asset || !b.gameObject.activeInHierarchy || b.m_awoken) return;
            b.m_awoken = true;
            Call(b, "Awake");
            if (b.m_enabled && !b.m_destroyed && b.gameObject.activeInHierarchy) { b.m_live = true; Call(b, "OnEnable"); s_toStart.Add(b); }
        }
        internal static void Enable(Behaviour c)
        {
            if (!(c is MonoBehaviour b) || b.m_destroyed) return;
            if (s_defer > 0 && !b.m_awoken) { if (!s_pendingAwake.Contains(b)) s_pendingAwake.Add(b); return; }
            if (!b.m_awoken) { DoAwake(b); return; }
            // An object enabled again inside its parent's activation is not enabled twice.
            if (!b.m_enabled || b.m_live) return;
            b.m_live = true;
            Call(b, "OnEnable");
            if (!b.m_started) s_toStart.Add(b);
        }
        internal static void Disable(Behaviour c, bool objectDeactivated)
        {
            if (!(c is MonoBehaviour b) || !b.m_awoken) return;
            if (objectDeactivated) b.StopAllCoroutines();
            if (objectDeactivated && !b.m_enabled || !b.m_live) return;
            b.m_live = false;
            Call(b, "OnDisable");
        }

        static void RunStarts()
        {
            while (s_toStart.Count > 0)
            {
                var list = s_toStart.ToArray(); s_toStart.Clear();
                foreach (var b in list)
                {
                    if (b.m_started || b.m_destroyed || !b.isActiveAndEnabled) { if (!b.m_started && !b.m_destroyed) s_later.Add(b); continue; }
                    b.m_started = true;
                    if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            }
            s_toStart.AddRange(s_later); s_later.Clear();
        }
        static readonly List<MonoBehaviour> s_later = new List<MonoBehaviour>();

        internal static void DestroyLater(Object o, float delay) => s_destroy.Add((o, Time.time + delay));

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_destroyed) return;
            if (o is GameObject g)
            {
                var all = g.transform.SelfAndDescendants().ToList();
                foreach (var t in all) if (t.gameObject.activeInHierarchy) foreach (var c in t.gameObject.m_components.ToArray()) if (c is Behaviour b && b.m_enabled) Disable(b, true);
                foreach (var t in all)
                    foreach (var c in t.gameObject.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_awoken) Call(mb, "OnDestroy");
                foreach (var t in all)
                    foreach (var c in t.gameObject.m_components.ToArray())
                        c.m_destroyed = true;
                if (g.transform.parent != null) g.transform.parent.m_children.Remove(g.transform);
                foreach (var t in all) { t.gameObject.m_destroyed = true; Unregister(t.gameObject); }
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb && mb.m_awoken)
                {
                    if (mb.isActiveAndEnabled) Disable(mb, false);
                    mb.StopAllCoroutines();
                    Call(mb, "OnDestroy");
                }
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }

        /// <summary>Calls a script's message method by name, private or inherited, as the engine does.</summary>
        internal static object Call(object target, string method, params object[] args)
        {
            var t = target.GetType();
            if (!s_methods.TryGetValue((t, method), out var mi))
            {
                for (var type = t; type != null && mi == null; type = type.BaseType)
                    mi = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= args.Length);
                s_methods[(t, method)] = mi;
            }
            if (mi == null) return null;
            try { return mi.Invoke(target, args.Take(mi.GetParameters().Length).ToArray()); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void RunInvokes()
        {
            foreach (var b in Objects.ToArray().SelectMany(g => g.m_components.ToArray()).OfType<MonoBehaviour>().Where(b => b.m_invokes.Count > 0))
            {
                for (int i = 0; i < b.m_invokes.Count; i++)
                {
                    var inv = b.m_invokes[i];
                    if (inv.time > Time.time + 1e-4f) continue;
                    if (inv.repeat > 0) b.m_invokes[i] = (inv.method, inv.time + inv.repeat, inv.repeat);
                    else { b.m_invokes.RemoveAt(i); i--; }
                    if (!b.m_destroyed) Call(b, inv.method);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { m_routine = routine, m_owner = owner, m_methodName = name };
            // On an inactive object this returns a finished coroutine without any message, unlike
            // Unity, which logs an error that the coroutine could not be started.
            if (routine == null || !owner.gameObject.activeInHierarchy) { c.m_done = true; return c; }
            owner.m_coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.m_done) return;
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.m_done = true; c.m_owner.m_coroutines.Remove(c); return; }
            var w = c.m_routine.Current;
            if (w is IEnumerator nested) w = c.m_owner.StartCoroutine(nested);
            c.m_wait = w;
            c.m_waitUntil = w is WaitForSeconds s ? Time.time + s.m_seconds - 1e-4f : Time.frameCount;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_waitUntil;
            if (w is Coroutine n) return n.m_done;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            if (w is AsyncOperation a) return a.isDone;
            // Any yielded value not matched above resumes on the next frame, so a
            // WaitForFixedUpdate here waits one frame instead of resuming after the fixed step as
            // in Unity.
            return Time.frameCount > c.m_waitUntil;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in Objects.ToArray().SelectMany(g => g.m_components.ToArray()).OfType<MonoBehaviour>().SelectMany(b => b.m_coroutines.ToArray()))
            {
                if (c.m_done || c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) { c.m_done = true; c.m_owner.m_coroutines.Remove(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }
    }
}
