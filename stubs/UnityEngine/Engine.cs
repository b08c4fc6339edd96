// Stand-in for the Unity player loop: the lifecycle calls by name, simulated time, Invoke,
// coroutines, deferred destruction and scene loading (a scene is a builder the host registers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame moves time by this same step, so deltaTime is always 0.025 times timeScale;
        /// Unity measures real frame time instead, which varies from frame to frame.
        /// </summary>
        public const float FrameStep = 0.025f;
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(float time, Action action)> delayed = new List<(float, Action)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        static int loading;
        static float fixedTime;
        public static Action<Exception> OnException = e => Console.Error.WriteLine(e);

        class Invocation { public MonoBehaviour target; public string method; public float time; }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        static object Call(Component c, string name)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { OnException(e.InnerException); }
            return null;
        }

        // The scene's serialized values: Unity never leaves these null. A reference the host left
        // empty gets a placeholder child named after the field: a blank object for engine and UI
        // parts; for the project's own scripts an inactive working one, as a scene's templates are
        // (blank past a few levels).
        static int placeholderDepth;
        internal static void FillSerialized(Component c)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (var f in Object.SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null || f.FieldType.IsValueType) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    bool blank = t.Assembly == typeof(Engine).Assembly || t == typeof(GameObject) || placeholderDepth >= 3;
                    var go = blank ? GameObject.Blank(f.Name) : new GameObject(f.Name) { activeSelfValue = false };
                    go.transform.SetParent(c.transform, false);
                    placeholderDepth++;
                    try { v = t == typeof(GameObject) ? go : blank ? go.GetComponent(t) : go.AddComponent(t); }
                    finally { placeholderDepth--; }
                }
                else if (!t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null
                    && (typeof(Object).IsAssignableFrom(t) || t.IsSerializable || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                    v = Activator.CreateInstance(t);
                if (v != null) f.SetValue(c, v);
            }
        }

        static IEnumerable<Behaviour> Behaviours(GameObject go, bool activeOnly) =>
            Tree(go.transform).Where(t => !t.gameObject.blank && (!activeOnly || t.gameObject.activeInHierarchy))
                .SelectMany(t => t.gameObject.components.OfType<Behaviour>()).ToList();

        static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(t.children.ToList().SelectMany(Tree));

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || c.gameObject.blank) return;
            if (loading > 0) { pendingAwake.Add(b); return; }
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.onEnabled && b.gameObject.activeInHierarchy && !b.destroyed) SetEnabled(b, true);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var b in Behaviours(go, true)) if (b.gameObject.activeInHierarchy) Awaken(b);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var b in Behaviours(go, false)) if (b.onEnabled) SetEnabled(b, false);
        }

        internal static void SetEnabled(Behaviour b, bool on)
        {
            if (b.onEnabled == on) return;
            b.onEnabled = on;
            // Any call that turns a behaviour off stops its coroutines here, whether the object
            // was deactivated or the behaviour was disabled. Unity stops them only when the object
            // is deactivated or destroyed, and lets them keep running on a disabled behaviour.
            if (!on && b is MonoBehaviour mb) StopCoroutines(mb);
            Call(b, on ? "OnEnable" : "OnDisable");
        }

        internal static void Delay(float seconds, Action action) => delayed.Add((Time.time + seconds, action));

        internal static void AddInvoke(MonoBehaviour target, string method, float time) =>
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + time });

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            invokes.RemoveAll(i => i.target == target && i.method == method);

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Resume(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner)) co.stopped = true;
        }

        static bool Waiting(object w)
        {
            switch (w)
            {
                case WaitForSeconds s: return Time.time < s.until;
                case AsyncOperation op: return !op.isDone;
                case Coroutine c: return !c.done;
                default: return false;
            }
        }

        static void Resume(Coroutine co)
        {
            while (!co.stopped && co.stack.Count > 0)
            {
                if (co.waitingFor != null && Waiting(co.waitingFor)) return;
                co.waitingFor = null;
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { OnException(e); co.stopped = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (y is WaitForSeconds s) s.until = Time.time + s.seconds;
                co.waitingFor = y;
                if (y == null || !Waiting(y)) return;
            }
            co.done = true;
        }

        /// <summary>One frame of the player loop; time moves one fixed step.</summary>
        public static void Frame()
        {
            Time.unscaledDeltaTime = FrameStep;
            Time.unscaledTime += FrameStep;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;

            RunSceneLoads();
            var live = objects.Where(g => !g.destroyed && !g.blank && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken && b.enabled).ToList();
            foreach (var b in live) if (!b.started && Active(b)) { b.started = true; RunStart(b); }
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime && Time.timeScale > 0)
            {
                fixedTime -= Time.fixedDeltaTime;
                foreach (var b in live) if (Active(b)) Call(b, "FixedUpdate");
            }
            foreach (var b in live) if (Active(b)) Call(b, "Update");

            foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.target.destroyed) continue;
                Call(i.target, i.method);
            }
            foreach (var co in coroutines.ToList())
            {
                if (co.owner.destroyed) co.stopped = true;
                if (!co.stopped) Resume(co);
                if (co.stopped || co.done) { co.done = true; coroutines.Remove(co); }
            }
            foreach (var b in live) if (Active(b)) Call(b, "LateUpdate");

            foreach (var d in delayed.Where(d => d.time <= Time.time).ToList()) { delayed.Remove(d); d.action(); }
            FlushDestroyed();
        }

        static bool Active(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void RunStart(Behaviour b)
        {
            if (Call(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
        }

        public static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is GameObject go)
                {
                    foreach (var t in Tree(go.transform).Reverse())
                    {
                        foreach (var b in t.gameObject.components.OfType<Behaviour>())
                        {
                            if (b.onEnabled) SetEnabled(b, false);
                            if (b.awoken) Call(b, "OnDestroy");
                        }
                        foreach (var c in t.gameObject.components) c.destroyed = true;
                        t.gameObject.destroyed = true;
                        objects.Remove(t.gameObject);
                    }
                    go.transform.parent?.children.Remove(go.transform);
                }
                else if (o is Component c)
                {
                    if (c is Behaviour b)
                    {
                        if (b.onEnabled) SetEnabled(b, false);
                        if (b.awoken) Call(b, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                else o.destroyed = true;
            }
        }

        // Scenes: the host registers a builder by name; loading a scene destroys what is not kept.
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> sceneLoads = new List<(string, AsyncOperation)>();

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        internal static AsyncOperation QueueScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not registered.");
            var op = new AsyncOperation();
            sceneLoads.Add((name, op));
            return op;
        }

        static void RunSceneLoads()
        {
            foreach (var load in sceneLoads.ToList())
            {
                sceneLoads.Remove(load);
                foreach (var go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.destroyed).ToList())
                    destroyQueue.Add(go);
                FlushDestroyed();
                LoadScene(scenes[load.name]);
                load.op.progress = 1f;
                load.op.isDone = true;
            }
        }

        /// <summary>Runs a scene builder; the objects it makes wake together once it is done, as a loaded scene's do.</summary>
        public static void LoadScene(Action builder)
        {
            loading++;
            try { builder(); }
            finally { loading--; }
            if (loading > 0) return;
            var pending = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var b in pending) if (!b.destroyed && b.gameObject.activeInHierarchy) Awaken(b);
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameStep) Frame();
        }
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal bool stopped, done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds, until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
