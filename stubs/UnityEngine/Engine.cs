// Stand-in for the Unity player loop: life cycle, frames, coroutines, scene loading; Engine is the host's API (Unity engine, not served by any registry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static Action SceneBuilder;
        public static event Action TweenPhase;
        public static readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();
        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> SceneObjects => objects.Where(g => g.inScene).ToList();
        public static string DataDir => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string SaveDir
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                return Directory.CreateDirectory(string.IsNullOrEmpty(d) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program-game") : d).FullName;
            }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly List<Component> starts = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string sceneName = "Game", nextScene;
        internal static double time;
        internal static int frame;
        static bool building;

        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true };

        public static void LoadScene() { sceneName = "Game"; Build(); }

        static void Build()
        {
            building = true;
            try { SceneBuilder?.Invoke(); }
            finally { building = false; }
            Refresh(objects.Where(g => g.inScene).SelectMany(g => g.comps));
        }

        public static bool IsWaiting =>
            starts.Count == 0 && destroys.Count == 0 && nextScene == null && !BusyChecks.Any(b => b())
            && coroutines.All(c => c.done || c.wait is Coroutine w && !w.done || c.wait is WaitUntil u && u.keepWaiting);

        static Collider2D pressed;

        public static void Frame()
        {
            // OnMouseUpAsButton: released over the collider that the press began on
            if ((Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) && Camera.main is Camera cam)
            {
                Vector2 p = cam.ScreenToWorldPoint(Input.mousePosition);
                // Only OnMouseUpAsButton is sent, not OnMouseDown, OnMouseUp or the enter and exit
                // messages, and overlapping colliders are settled by the last match in the object
                // list rather than by depth as in Unity.
                var hit = objects.Where(g => g.inScene && g.activeInHierarchy)
                    .SelectMany(g => g.comps.OfType<Collider2D>()).LastOrDefault(c => c.enabled && c.Contains(p));
                if (Input.GetMouseButtonDown(0)) pressed = hit;
                else if (hit != null && hit == pressed) foreach (var m in hit.go.GetComponents<MonoBehaviour>()) Send(m, "OnMouseUpAsButton");
            }
            var st = Sorted(starts);
            starts.Clear();
            foreach (var c in st)
                if (c.live && !c.started && !c.destroyed)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            foreach (var c in Sorted(objects.Where(g => g.inScene).SelectMany(g => g.comps).Where(c => c.started && c is MonoBehaviour)))
                if (c.live) Send(c, "Update");
            foreach (var co in coroutines.ToList())
                if (!co.done && co.Ready()) Run(co);
            coroutines.RemoveAll(c => c.done);
            TweenPhase?.Invoke();
            foreach (var d in destroys.ToList())
                if (d.at <= time + 1e-9)
                {
                    destroys.Remove(d);
                    DestroyNow(d.obj);
                }
            if (nextScene != null)
            {
                sceneName = nextScene;
                nextScene = null;
                foreach (var g in objects.Where(g => g.transform.parent is null && g.inScene && !g.keep).ToList()) DestroyNow(g);
                objects.RemoveAll(g => !g.inScene);
                destroys.Clear();
                // Every scene name builds the same content through SceneBuilder, unlike Unity; the
                // name only changes what GetActiveScene reports.
                Build();
            }
            Input.EndFrame();
            frame++;
            // The clock advances by exactly 1/60 s per frame whatever the real time, unlike Unity,
            // where time follows the real clock.
            time = frame / 60.0;
        }

        public static void Shutdown()
        {
            foreach (var g in objects.Where(g => g.transform.parent is null).ToList()) DestroyNow(g);
            objects.Clear(); destroys.Clear(); starts.Clear(); coroutines.Clear(); BusyChecks.Clear();
            TweenPhase = null;
            nextScene = null;
            sceneName = "Game";
            frame = 0;
            time = 0;
            QuitRequested = false;
            Input.Reset();
            PlayerPrefs.cache = null;
        }

        // ---- life cycle ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

        internal static void Send(Object o, string msg)
        {
            var key = (o.GetType(), msg);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = o.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(msg, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                // Any message whose method returns an IEnumerator starts a coroutine here, Update
                // included; Unity does that for Start and some event messages, and rejects Update
                // as a coroutine.
                if (m.Invoke(o, null) is IEnumerator e && o is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        static int Order(Component c)
        {
            var t = c.GetType();
            if (!orders.TryGetValue(t, out var n))
                orders[t] = n = t.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            return n;
        }

        static List<Component> Sorted(IEnumerable<Component> cs) => cs.OrderBy(Order).ThenBy(c => c.id).ToList();

        internal static void Refresh(GameObject g) => Refresh(g.GetComponentsInChildren<Component>(true));

        internal static void Refresh(IEnumerable<Component> cs)
        {
            if (building) return;
            foreach (var c in Sorted(cs)) Sync(c);
        }

        // Brings one component to the state its object asks for: Awake once, OnEnable/OnDisable as it turns on or off.
        internal static void Sync(Component c)
        {
            if (building || c.destroyed || !(c is Behaviour)) return;
            var g = c.go;
            if (!c.awoken && g.inScene && g.activeInHierarchy)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool on = c.awoken && !c.destroyed && g.inScene && g.activeInHierarchy && ((Behaviour)c).en;
            if (on && !c.live)
            {
                c.live = true;
                if (!c.started && !starts.Contains(c)) starts.Add(c);
                Send(c, "OnEnable");
            }
            else if (!on && c.live)
            {
                c.live = false;
                StopAll(c);
                Send(c, "OnDisable");
            }
        }

        internal static void StopAll(Component c)
        {
            foreach (var co in coroutines) if (co.owner == c) co.Stop();
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var cs = g.GetComponentsInChildren<Component>(true);
                foreach (var c in cs) Kill(c);
                foreach (var c in cs) c.go.destroyed = true;
                g.transform.up?.kids.Remove(g.transform);
                objects.RemoveAll(x => x.destroyed);
            }
            else if (o is Component c)
            {
                // A Transform is silently left in place here; Unity refuses as well but logs an
                // error.
                if (c is Transform) return;
                Kill(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b) b.en = false;
            Sync(c);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            starts.Remove(c);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object o, Transform parent, bool worldStays, Vector3? pos = null, Quaternion? rot = null)
        {
            var src = o as GameObject ?? ((Component)o).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject Copy(GameObject s)
            {
                var d = new GameObject(s.name) { active = s.active };
                map[s] = d;
                map[s.transform] = d.transform;
                d.transform.CopyFrom(s.transform);
                foreach (var c in s.comps.Skip(1)) map[c] = d.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                foreach (var k in s.transform.kids)
                {
                    var kt = Copy(k.gameObject).transform;
                    kt.up = d.transform;
                    d.transform.kids.Add(kt);
                }
                return d;
            }
            var copy = Copy(src);
            copy.name = src.name + "(Clone)";
            foreach (var p in map)
                if (p.Key is Component c && !(c is Transform))
                {
                    if (c is Behaviour b) ((Behaviour)p.Value).en = b.en;
                    Fields.Copy(c, p.Value, map, 0);
                }
            var t = copy.transform;
            bool was = building;
            building = true;   // no waking while it is being placed
            try
            {
                if (parent != null && worldStays)
                {
                    t.SetParent(parent, false);
                    t.position = src.transform.position;
                }
                else t.SetParent(parent, false);
                if (pos.HasValue)
                {
                    t.position = pos.Value;
                    t.rotation = rot.Value;
                }
            }
            finally { building = was; }
            // While SceneBuilder runs this does nothing, so a copy made then is woken with the
            // rest of the scene afterwards; Unity's Instantiate calls Awake and OnEnable before it
            // returns.
            Refresh(copy);
            return map[o];
        }

        // ---- coroutines ----
        internal static void Run(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    foreach (var p in coroutines.ToList()) if (p.wait == co && !p.done) Run(p);
                    return;
                }
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.Stop(); return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator sub && !(y is CustomYieldInstruction)) { co.stack.Push(sub); continue; }
                if (y is Coroutine d && d.done) continue;
                co.wait = y;
                co.frame = frame;
                if (y is WaitForSeconds w) co.until = time + w.seconds;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator first;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
        internal void Stop() { done = true; stack.Clear(); }
        internal bool Ready() => wait is Coroutine c ? c.done : Engine.frame > frame && wait switch
        {
            WaitForSeconds _ => Engine.time >= until - 1e-9,
            CustomYieldInstruction y => !y.keepWaiting,
            _ => true
        };
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    namespace SceneManagement
    {
        public struct Scene
        {
            public string name { get; internal set; }
        }

        public static class SceneManager
        {
            public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
            public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
        }
    }
}
