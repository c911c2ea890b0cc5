// Stand-in for Unity's player loop (UnityEngine.CoreModule): the frame order, lifetime, time,
// coroutines, InvokeRepeating and scene loading. The host calls Engine.Frame once per frame.
// Frame: new Starts, fixed steps, Update, coroutines, end of frame, OnGUI, pending destroys,
// pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int readyFrame;
        internal float readyTime;
    }

    public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime { internal float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame { }
    public sealed class WaitForFixedUpdate { }

    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float unscaledDeltaTime;
        /// <summary>
        /// Keeps the frame's scaled time during FixedUpdate in this stub, whereas in Unity
        /// Time.time there reads Time.fixedTime.
        /// </summary>
        public static float time;
        public static float unscaledTime;
        public static int frameCount;
        internal static bool inFixedStep;
        static float scaledDelta;
        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : scaledDelta; internal set => scaledDelta = value; }
    }
}

namespace UnityEngine.PlayerLoop
{
    /// <summary>The engine's side of the loop: what the host drives and what the stand-ins share.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float next, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> deferredAwake;
        static float fixedClock;
        static bool inEndOfFrame;

        /// <summary>
        /// Pointer events from the host, delivered in the next frame after the scripts' Update, as
        /// the EventSystem's own update would deliver them.
        /// </summary>
        public static readonly Queue<Action> pointerEvents = new Queue<Action>();

        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool quitRequested;

        /// <summary>Exceptions the scripts threw: logged and kept, as the engine goes on after one.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            components.Add(go.transform);
        }

        internal static void Forget(Component c) => components.Remove(c);

        internal static void Added(Component c)
        {
            components.Add(c);
            if (deferredAwake != null) { deferredAwake.Add(c); return; }
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Subtree(c.gameObject)));

        internal static void ActiveChanged(List<GameObject> before, List<GameObject> after)
        {
            foreach (var go in before.Except(after))
            {
                foreach (var b in go.components.OfType<Behaviour>().ToList())
                {
                    if (b.awoken && b.enabled) Send(b, "OnDisable");
                    StopCoroutines(b);
                }
            }
            foreach (var go in after.Except(before))
                foreach (var b in go.components.OfType<Behaviour>().ToList())
                    if (go.activeInHierarchy) Wake(b);
        }

        public static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Runs one message on one component, as Unity does, logging what it throws.</summary>
        public static void Send(Component c, string name, params object[] args)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                exceptions.Add(e.InnerException);
                Console.Error.WriteLine($"{c.GetType().Name}.{name}: {Brief(e.InnerException)}");
            }
        }

        static string Brief(Exception e) => e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim();

        /// <summary>A message to every MonoBehaviour on an active object, enabled or not, as physics messages go.</summary>
        internal static void SendToAll(GameObject go, string name, object arg)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                if (!c.destroyed) Send(c, name, arg);
        }

        static List<Behaviour> Running() =>
            components.OfType<Behaviour>().Where(b => b.awoken && b.isActiveAndEnabled).ToList();

        static void Broadcast(string name)
        {
            foreach (var b in Running())
                if (b.isActiveAndEnabled) Send(b, name);
        }

        internal static IEnumerable<Object> Live(Type type) =>
            components.Where(c => type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy);

        /// <summary>All live components of a kind, active or not, for the stand-ins' own passes.</summary>
        public static IEnumerable<T> All<T>() => components.OfType<T>().Where(c => !(c as Object).destroyed);

        // ---------------------------------------------------------------- the frame

        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (var b in Running())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            if (Time.timeScale > 0 && Time.fixedDeltaTime > 0)
            {
                fixedClock += Time.deltaTime;
                // At most ten fixed steps run per frame, and any larger backlog is dropped just
                // below, where Unity limits catch-up through Time.maximumDeltaTime; with a 0.5 s
                // frame and 0.02 s steps, ten steps use 0.2 s and the remaining 0.3 s, about
                // fifteen steps, is discarded.
                for (int steps = 0; fixedClock >= Time.fixedDeltaTime && steps < 10; steps++)
                {
                    fixedClock -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Physics.SyncTransforms();
                    Broadcast("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                    Time.inFixedStep = false;
                    Resume(c => c.wait is WaitForFixedUpdate);
                }
                if (fixedClock > Time.fixedDeltaTime) fixedClock = 0;
            }

            Physics.SyncTransforms();
            Broadcast("Update");
            while (pointerEvents.Count > 0) pointerEvents.Dequeue()();
            foreach (var (owner, method, next, rate) in invokes.ToList())
            {
                if (Time.time < next || owner.destroyed) continue;
                invokes.Remove((owner, method, next, rate));
                invokes.Add((owner, method, next + rate, rate));
                if (owner.gameObject.activeInHierarchy) Send(owner, method);
            }
            Resume(Ready);
            inEndOfFrame = true;
            Resume(c => c.wait is WaitForEndOfFrame);
            inEndOfFrame = false;
            GUI.BeginFrame();
            Broadcast("OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
            DestroyPending();
            SceneManager.LoadPending();
        }

        /// <summary>
        /// A yielded value that neither this nor the fixed-step and end-of-frame passes handle,
        /// such as a nested IEnumerator, a Coroutine or a CustomYieldInstruction, never becomes
        /// ready, so the coroutine stalls; Unity waits on these and then resumes.
        /// </summary>
        static bool Ready(Coroutine c) => c.wait switch
        {
            null => Time.frameCount >= c.readyFrame,
            WaitForSeconds _ => Time.time >= c.readyTime && Time.frameCount >= c.readyFrame,
            WaitForSecondsRealtime _ => Time.unscaledTime >= c.readyTime && Time.frameCount >= c.readyFrame,
            _ => false,
        };

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.Where(ready).ToList())
            {
                if (coroutines.Contains(c)) Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                exceptions.Add(e);
                Console.Error.WriteLine($"{c.owner.GetType().Name} coroutine: {Brief(e)}");
                more = false;
            }
            if (!more) { coroutines.Remove(c); return; }
            c.wait = c.routine.Current;
            c.readyFrame = Time.frameCount + (c.wait is WaitForEndOfFrame && !inEndOfFrame ? 0 : 1);
            if (c.wait is WaitForSeconds s) c.readyTime = Time.time + s.seconds;
            if (c.wait is WaitForSecondsRealtime r) c.readyTime = Time.unscaledTime + r.seconds;
            if (c.wait is WaitForEndOfFrame && inEndOfFrame)
            {
                // Yielded at the end of a frame: it waits for the next one's end.
                coroutines.Remove(c);
                nextEndOfFrame.Add(c);
            }
            else if (!coroutines.Contains(c)) coroutines.Add(c);
        }

        static readonly List<Coroutine> nextEndOfFrame = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            // On an inactive object this returns a Coroutine that never runs, whereas Unity logs
            // an error and starts nothing.
            if (!owner.gameObject.activeInHierarchy) return c;
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            coroutines.RemoveAll(c => c.owner == (object)owner);
            nextEndOfFrame.RemoveAll(c => c.owner == (object)owner);
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add((owner, method, Time.time + delay, rate));

        // ---------------------------------------------------------------- lifetime

        internal static void Destroy(Object o)
        {
            if (o != null && !pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }

        static void DestroyPending()
        {
            coroutines.AddRange(nextEndOfFrame);
            nextEndOfFrame.Clear();
            var pending = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (var o in pending) DestroyNow(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var g in Subtree(go).Reverse().ToList())
                {
                    foreach (var c in g.components.ToList()) DestroyComponent(c, g.activeInHierarchy);
                }
                foreach (var g in Subtree(go).ToList()) { g.destroyed = true; objects.Remove(g); }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (active && b.awoken && b.enabled) Send(b, "OnDisable");
                if (b.awoken) Send(b, "OnDestroy");
                StopCoroutines(b);
                invokes.RemoveAll(i => i.owner == (object)b);
            }
            c.destroyed = true;
            components.Remove(c);
        }

        /// <summary>Destroys every object not kept across loads, with its messages, while the old scene is active.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in objects.Where(g => g.transform.parent is null && !g.keepOnLoad).ToList()) DestroyNow(go);
        }

        /// <summary>Builds a scene with Awake held back until every object and reference is in place.</summary>
        internal static void Build(Action builder)
        {
            deferredAwake = new List<Component>();
            try { builder(); }
            finally
            {
                var woken = deferredAwake;
                deferredAwake = null;
                foreach (var b in woken.OfType<Behaviour>())
                    if (b.gameObject.activeInHierarchy) Wake(b);
            }
        }

        /// <summary>Clears the whole world, kept objects too, and the clocks: a fresh start for a test.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent is null).ToList()) DestroyNow(go);
            coroutines.Clear(); nextEndOfFrame.Clear(); pointerEvents.Clear(); invokes.Clear(); pendingDestroy.Clear(); exceptions.Clear();
            Time.timeScale = 1; Time.fixedDeltaTime = 0.02f; Time.time = 0; Time.unscaledTime = 0; fixedClock = 0;
            quitRequested = false;
            PlayerPrefs.DeleteAll();
            Input.EndFrame();
            Physics.ignoredLayers.Clear();
            Umeng.Analytics.events.Clear();
            AudioSource.playedAtPoint.Clear();
            Debug.unityLogger.logEnabled = true;
        }

        // ---------------------------------------------------------------- Instantiate

        /// <summary>A copy at the root of the scene; the host keeps prefabs under an inactive holder.</summary>
        internal static Object Clone(Object original) => Clone(original, null);

        internal static Object Clone(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, t => { t.position = position; t.rotation = rotation; });

        static Object Clone(Object original, Action<Transform> place)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var copy = CloneTree(source, place);
            return original is Component c ? copy.components[source.components.IndexOf(c)] : copy;
        }

        static GameObject CloneTree(GameObject source, Action<Transform> place)
        {
            var pending = new List<Component>();
            var saved = deferredAwake;
            deferredAwake = pending;
            var copy = Copy(source, null);
            place?.Invoke(copy.transform);
            deferredAwake = saved;
            foreach (var b in pending.OfType<Behaviour>())
                if (b.gameObject.activeInHierarchy) Wake(b);
            return copy;
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            if (source.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1))
            {
                var clone = (Component)MemberwiseCopy(c);
                clone.gameObject = go;
                go.components.Add(clone);
                Added(clone);
            }
            foreach (var child in source.transform.children.ToList()) Copy(child.gameObject, go.transform);
            return go;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        /// <summary>
        /// Copies every field, serialized or not, and shares lists and referenced objects with the
        /// source; Unity's Instantiate copies only serialized fields, gives serialized lists their
        /// own copies and points references inside the cloned hierarchy at the clones.
        /// </summary>
        static object MemberwiseCopy(Component c)
        {
            var copy = (Component)memberwise.Invoke(c, null);
            if (copy is Behaviour b) { b.awoken = false; b.started = false; }
            return copy;
        }
    }
}
