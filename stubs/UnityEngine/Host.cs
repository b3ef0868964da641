// The engine stand-in's player loop and host-facing API: the start and the tests run frames, set the mouse and load
// scenes through it, as Unity's player loop and input would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class Host
    {
        // Each frame advances the one clock by this fixed step.
        public static float frameTime = 1f / 30f;
        // When set, Frame() waits so that the clock does not run ahead of real time times speed.
        public static bool paced;
        public static float speed = 1f;
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        // What the stand-ins of the outside services did where a player would see it (an ad shown, an analytics event
        // recorded), a line each; the host shows them.
        public static readonly List<string> servicesSeen = new List<string>();
        public static string activeScene = "";

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        // Engine components that move each fixed step (Rigidbody).
        internal static Action s_PhysicsStep;
        static readonly Stopwatch s_Wall = Stopwatch.StartNew();
        static double s_LastWall;
        static int s_PhaseTick;
        static string s_PendingScene;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float repeat;
            public int frame;
        }

        enum Phase { Normal, EndOfFrame }

        // ---- the frame ----

        public static void Frame()
        {
            Input.s_PrevMouse = Input.s_Mouse;
            Input.s_Mouse = Input.s_NextMouse;
            // Each frame adds exactly frameTime to the clocks whatever the wall time, where
            // Unity's deltaTime is the real time between frames.
            Time.frameCount++;
            Time.s_Delta = frameTime;
            Time.s_Unscaled += frameTime;
            Time.s_Time += frameTime;
            if (paced)
            {
                double due = s_LastWall + frameTime / speed, now = s_Wall.Elapsed.TotalSeconds;
                if (due > now) Thread.Sleep(TimeSpan.FromSeconds(due - now));
                s_LastWall = Math.Max(due, now);
            }
            else
            {
                s_LastWall = s_Wall.Elapsed.TotalSeconds;
            }

            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                BuildScene(scene);
            }
            foreach (AsyncOperation op in s_Operations.ToArray())
                if (op.m_Step(op)) s_Operations.Remove(op);

            MonoBehaviour[] all = s_Behaviours.ToArray();
            foreach (MonoBehaviour b in all)
            {
                if (b.m_Destroyed || b.m_Started || !b.m_Awoken || !b.isActiveAndEnabled) continue;
                b.m_Started = true;
                object r = Call(b, "Start");
                if (r is IEnumerator routine) StartCoroutine(b, routine, null);
            }
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // a frame to keep pace with its fixed timestep.
            RunMessage(all, "FixedUpdate");
            if (s_PhysicsStep != null) s_PhysicsStep();
            RunMessage(all, "Update");
            RunCoroutines(Phase.Normal);
            RunInvokes();
            RunMessage(all, "LateUpdate");
            RunDestroys();
            RunCoroutines(Phase.EndOfFrame);
        }

        public static void Advance(float seconds)
        {
            double end = Time.s_Unscaled + seconds - frameTime / 2;
            while (Time.s_Unscaled < end) Frame();
        }

        // Runs frames until done() holds or maxSeconds of game time have passed; returns done().
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            double end = Time.s_Unscaled + maxSeconds;
            while (!done())
            {
                if (Time.s_Unscaled >= end) return false;
                Frame();
            }
            return true;
        }

        static void RunMessage(MonoBehaviour[] all, string message)
        {
            foreach (MonoBehaviour b in all)
                if (!b.m_Destroyed && b.m_Started && b.isActiveAndEnabled && Find(b.GetType(), message, 0) != null)
                    Call(b, message);
        }

        // ---- input ----

        // The mouse as the next frame reads it (pressed = button 0 held).
        public static void SetMouse(Vector3 position, bool pressed)
        {
            Input.s_MousePosition = position;
            Input.s_NextMouse = pressed;
        }

        // ---- scenes ----

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        internal static void LoadScene(string name) { s_PendingScene = name; }

        internal static void BuildScene(string name)
        {
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_Persistent) DestroyNow(root);
            activeScene = name;
            // A scene name that was never registered throws KeyNotFoundException out of Frame
            // here, unlike Unity, which logs an error and loads nothing.
            s_Scenes[name]();
        }

        internal static void AddOperation(AsyncOperation op) { s_Operations.Add(op); }

        // Destroys every object and forgets all pending work; the clock goes on.
        public static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray()) DestroyNow(root);
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Operations.Clear();
            s_PendingScene = null;
            Input.s_Mouse = Input.s_PrevMouse = Input.s_NextMouse = false;
            Application.openedURLs.Clear();
            servicesSeen.Clear();
        }

        // ---- the scene tree ----

        internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        internal static List<GameObject> Roots()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in s_Roots)
                if (!go.m_Destroyed) list.Add(go);
            return list;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            s_Behaviours.Add(b);
            if (b.gameObject.activeInHierarchy) Wake(b);
        }

        // A new object tree (an Instantiate clone) enters the scene: register its scripts, then wake the active ones.
        internal static void Activate(GameObject root)
        {
            var objects = new List<GameObject>();
            Collect(root.transform, objects, false);
            foreach (GameObject go in objects)
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour b) s_Behaviours.Add(b);
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is MonoBehaviour b && !b.m_Destroyed) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_Enabled = true;
                Call(b, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour b)
        {
            if (b.m_Enabled)
            {
                b.m_Enabled = false;
                Call(b, "OnDisable");
            }
        }

        static void Collect(Transform t, List<GameObject> into, bool activeOnly)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.m_Children.ToArray())
                if (!activeOnly || child.gameObject.m_Active) Collect(child, into, activeOnly);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            var objects = new List<GameObject>();
            Collect(go.transform, objects, true);
            foreach (GameObject o in objects)
                foreach (Component c in o.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.m_Destroyed) continue;
                    if (active) Wake(b);
                    else
                    {
                        Sleep(b);
                        StopCoroutines(b, x => true);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b)) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> d in s_Destroys.ToArray())
            {
                if (d.Value > Time.s_Time + 1e-6) continue;
                s_Destroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            // A Transform passed here falls through every branch and is silently ignored in this
            // stub, unlike Unity, which logs an error that destroying the transform component is
            // not allowed.
            if (obj is GameObject go)
            {
                var objects = new List<GameObject>();
                Collect(go.transform, objects, false);
                foreach (GameObject o in objects)
                    foreach (Component c in o.m_Components.ToArray())
                        if (c is MonoBehaviour b) Sleep(b);
                foreach (GameObject o in objects)
                    foreach (Component c in o.m_Components.ToArray())
                        if (c is MonoBehaviour b && b.m_Awoken) Call(b, "OnDestroy");
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                else RemoveRoot(go);
                foreach (GameObject o in objects)
                {
                    o.m_Destroyed = true;
                    foreach (Component c in o.m_Components) Forget(c);
                }
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    Sleep(b);
                    if (b.m_Awoken) Call(b, "OnDestroy");
                }
                c.gameObject.m_Components.Remove(c);
                Forget(c);
            }
            else if (!(obj is Transform))
            {
                obj.m_Destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (!(c is MonoBehaviour b)) return;
            s_Behaviours.Remove(b);
            StopCoroutines(b, x => true);
            CancelInvokes(b, null);
        }

        // ---- messages ----

        internal static MethodInfo Find(Type type, string name, int maxParams)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_Methods.TryGetValue(type, out cache)) s_Methods[type] = cache = new Dictionary<string, MethodInfo>();
            string key = name + "/" + maxParams;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= maxParams && !m.ContainsGenericParameters)
                    {
                        found = m;
                        if (m.GetParameters().Length == 0) break;
                    }
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        static object Invoke(MonoBehaviour b, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static object Call(MonoBehaviour b, string message)
        {
            MethodInfo m = Find(b.GetType(), message, 0);
            return m == null ? null : Invoke(b, m, null);
        }

        // Calls a method by name with an optional argument (StartCoroutine by name, SendMessage, Invoke).
        internal static object CallMethod(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = Find(b.GetType(), name, 1);
            return m == null ? null : Invoke(b, m, value);
        }

        internal static bool Send(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = Find(b.GetType(), name, 1);
            if (m == null) return false;
            Invoke(b, m, value);
            return true;
        }

        // Delivers an engine event (a collision, a trigger, an animation event) to every script on the object.
        public static void SendEvent(GameObject target, string message, object argument)
        {
            foreach (Component c in target.m_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Destroyed && b.isActiveAndEnabled) Send(b, message, argument);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_MethodName = name };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = y;
                c.m_YieldFrame = Time.frameCount;
                c.m_Tick = s_PhaseTick;
                var seconds = y as WaitForSeconds;
                if (seconds != null) c.m_ResumeAt = Time.s_Time + seconds.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            if (c.m_Tick >= s_PhaseTick) return false;
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Normal) return false;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WaitForSeconds) return Time.frameCount > c.m_YieldFrame && Time.s_Time >= c.m_ResumeAt - 1e-6;
            return Time.frameCount > c.m_YieldFrame;
        }

        static void RunCoroutines(Phase phase)
        {
            s_PhaseTick++;
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c, phase)) Step(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner && which(c)) c.m_Done = true;
        }

        // ---- Invoke ----

        internal static void Schedule(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, at = Time.s_Time + time, repeat = repeat, frame = Time.frameCount });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(i) || i.frame >= Time.frameCount || Time.s_Time < i.at - 1e-6) continue;
                if (i.owner.m_Destroyed)
                {
                    s_Invokes.Remove(i);
                    continue;
                }
                if (i.repeat >= 0f) i.at += Math.Max(i.repeat, frameTime);
                else s_Invokes.Remove(i);
                MethodInfo m = Find(i.owner.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Invoke(i.owner, m, null);
            }
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
    }
}
