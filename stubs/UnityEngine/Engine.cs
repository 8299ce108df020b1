// Stand-in for the Unity engine's player loop: the host (example/, tests/) builds scenes in code and
// calls Engine.Step() or Engine.Run(seconds); this runs the life cycle (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, plain physics events,
// deferred destruction and scene loads, one frame at 60 frames a second, paced in real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static AsyncOperation pendingSceneOp;
        static int building;
        static float fixedAccumulator;
        static DateTime? paceStart;
        public const float FrameTime = 1f / 60f;
        /// <summary>Host side: whether frames wait for real time (60 a second), as on a device.</summary>
        public static bool RealTimePacing = true;

        internal static void Register(GameObject go) => all.Add(go);
        /// <summary>Host side: takes an object made in code out of the scene, as a prefab asset.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            all.Remove(go);
            foreach (var child in go.transform.children) MakePrefab(child.gameObject);
        }
        internal static List<GameObject> AllObjects() => all.Where(g => !g.destroyed).ToList();

        /// <summary>Host side: finds an object by path "root/child/...", active or not (or active only,
        /// as GameObject.Find does).</summary>
        public static GameObject FindPath(string path, bool activeOnly = false)
        {
            var parts = path.Trim('/').Split('/');
            foreach (var root in AllObjects().Where(g => g.transform.parent == null && g.name == parts[0] && (!activeOnly || g.activeInHierarchy)))
            {
                var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && (!activeOnly || t.gameObject.activeInHierarchy)) return t.gameObject;
            }
            return null;
        }

        /// <summary>Host side: registers the code that builds a scene for SceneManager.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Host side: builds a scene. Objects made inside wake only once the builder is done,
        /// so that fields can be set first, as a scene file would.</summary>
        public static void Build(Action builder)
        {
            building++;
            try { builder(); }
            finally { building--; }
            if (building == 0) foreach (var go in AllObjects().Where(g => g.transform.parent == null)) Refresh(go);
        }

        /// <summary>Host side: ends everything (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in AllObjects().Where(g => g.transform.parent == null)) DestroyNow(go);
            all.Clear(); toDestroy.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear();
            pendingScene = null; pendingSceneOp = null; paceStart = null; fixedAccumulator = 0;
            Time.Reset(); Input.Reset(); Application.quitRequested = false;
        }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            foreach (var go in AllObjects().Where(g => g.transform.parent == null && !g.keepOnLoad)) DestroyNow(go);
            Build(build);
        }

        /// <summary>Calls the life cycle of a change of activation; a deactivation by SetActive marks the
        /// objects it changes until it is done (an activation does not: Awake and OnEnable may hide their object).</summary>
        internal static void Refresh(GameObject go, bool bySetActive = false)
        {
            if (building > 0 || go.destroyed) return;
            bool now = go.activeInHierarchy, changed = now != go.wasActive;
            if (changed)
            {
                go.wasActive = now;
                go.changing = bySetActive && !now;
                foreach (var c in go.components.ToList())
                {
                    if (!go.activeInHierarchy && now) break;
                    if (now) Activate(c); else Deactivate(c);
                }
            }
            foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject, bySetActive);
            if (changed) go.changing = false;
        }

        internal static void Activate(Component c)
        {
            if (building > 0 || !(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledFlag && !mb.onEnableCalled && mb.gameObject.activeInHierarchy) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
        }

        static void Deactivate(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
            mb.StopAllCoroutines();
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (value) Activate(mb);
            else if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null) return;
            toDestroy.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                // OnDisable and OnDestroy still find the object's other components, as in Unity.
                var comps = go.components.ToList();
                if (go.wasActive) foreach (var c in comps) Deactivate(c);
                foreach (var c in comps) if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                foreach (var c in comps) c.destroyed = true;
                go.transform.parentT?.children.Remove(go.transform);
                go.destroyed = true;
                all.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c.gameObject.wasActive) Deactivate(c);
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        static void Call(MonoBehaviour mb, string name, object arg = null) => CallMethod(mb, name, arg);

        /// <summary>Calls a method by name (private too) with no or one argument; a method that returns
        /// an enumerator runs as a coroutine. Returns whether the method exists.</summary>
        internal static bool CallMethod(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message whose method returns an enumerator becomes a coroutine here, Update,
                // FixedUpdate, LateUpdate and Awake included, whereas Unity runs only some
                // messages, such as Start, as coroutines and refuses that return type for the
                // per-frame and Awake messages.
                if (result is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogError(mb.GetType().Name + "." + name + ": " + ex.Message); }
            return true;
        }

        static IEnumerable<MonoBehaviour> Live() =>
            AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(m => !m.destroyed && m.enabledFlag);

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * 60));
            for (int i = 0; i < frames && !Application.quitRequested; i++) Step();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance();
            if (pendingScene != null)
            {
                var name = pendingScene; var op = pendingSceneOp;
                pendingScene = null; pendingSceneOp = null;
                LoadScene(name);
                op.done = true;
            }
            Physics.MouseEvents();
            foreach (var mb in Live().Where(m => !m.started).ToList())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                foreach (var mb in Live().Where(m => m.started).ToList()) if (mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
                Time.inFixedStep = false;
                Physics.Triggers();
            }
            foreach (var mb in Live().Where(m => m.started).ToList()) if (mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (inv.owner.destroyed || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                Call(inv.owner, inv.method);
            }
            foreach (var co in coroutines.ToList()) co.Tick();
            foreach (var mb in Live().Where(m => m.started).ToList()) if (mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            if (RealTimePacing)
            {
                paceStart ??= DateTime.UtcNow;
                var due = paceStart.Value.AddSeconds(Time.unscaledTime);
                var wait = due - DateTime.UtcNow;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                else if (wait < TimeSpan.FromSeconds(-1)) paceStart = DateTime.UtcNow.AddSeconds(-Time.unscaledTime);
            }
        }
    }

    internal class InvokeEntry
    {
        public MonoBehaviour owner; public string method; public float at;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return StartCoroutine(e, methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(co);
            co.Resume();
            return co;
        }
        /// <summary>By name: stops only the coroutines started with that name, as in Unity.</summary>
        public void StopCoroutine(string methodName) { foreach (var co in Engine.coroutines.Where(c => c.owner == this && c.methodName == methodName).ToList()) co.Stop(); }
        public void StopAllCoroutines() { foreach (var co in Engine.coroutines.Where(c => c.owner == this).ToList()) co.Stop(); }

        /// <summary>Calls the method after t seconds of scaled time, even if the object was deactivated meanwhile.</summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new InvokeEntry { owner = this, method = methodName, at = Time.time + time });
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public class CustomYieldInstruction : IEnumerator
    {
        public virtual bool keepWaiting => false;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1; readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + seconds;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone => done;
        /// <summary>
        /// Engine.Step sets done on the frame after a load is requested without looking at this
        /// flag, whereas in Unity a false value holds a scene load back, with isDone false, until
        /// the flag is set to true.
        /// </summary>
        public bool allowSceneActivation = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        int lastFrame = -1;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName; stack.Push(routine);
        }
        internal void Stop() { finished = true; Engine.coroutines.Remove(this); }

        bool Ready()
        {
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.finished;
                case IEnumerator e: return !e.MoveNext();
                default: return true;
            }
        }

        internal void Tick()
        {
            if (finished || lastFrame == Time.frameCount || owner.destroyed) { if (owner.destroyed) Stop(); return; }
            if (Ready()) Resume();
        }

        internal void Resume()
        {
            lastFrame = Time.frameCount;
            while (!finished)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (finished) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingOn = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    /// <summary>Instantiate: copies a hierarchy and its components' serialized fields; references inside
    /// the copied hierarchy point at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool placed = false, Vector3 position = default, Quaternion rotation = default)
        {
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copyGo = CopyTree(srcGo, map);
            copyGo.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            var t = copyGo.transform;
            t.parentT = null;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            if (placed) { t.position = position; t.rotation = rotation; }
            Engine.Refresh(copyGo);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, activeSelfFlag = src.activeSelfFlag };
            map[src] = go;
            foreach (var c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                go.components.Add(copy);
                map[c] = copy;
            }
            Engine.Register(go);
            foreach (var child in src.transform.children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                case Events.UnityEventBase ev: return ev.Copy();
                // Any other reference, such as an instance of a plain serializable class or a
                // dictionary, is handed over as the same object, so original and clone share it;
                // Unity's Instantiate deep-copies a serializable class field and leaves a
                // dictionary field at the clone's own initial value.
                default: return value;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// The tooltip text is dropped in this stub; Unity's TooltipAttribute keeps it in a public
    /// tooltip field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// The bounds are dropped in this stub; Unity's RangeAttribute keeps them in public min and max
    /// fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public class PreserveAttribute : Attribute { }
}
