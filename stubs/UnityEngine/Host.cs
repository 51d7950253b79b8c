// The host side of the headless engine stand-in: it runs frames (fixed delta time), delivers
// messages found by name, runs coroutines and Invoke, destroys objects at the end of a frame, and
// takes the input and device settings that a phone would give.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame advances time by exactly this amount; Unity's deltaTime follows the real
        /// frame time.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        // ----- device settings (environment variables give the defaults) -----
        public static SystemLanguage SystemLanguage = ParseEnum(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE"), SystemLanguage.English);
        public static NetworkReachability Reachability =
            string.Equals(Environment.GetEnvironmentVariable("GAME_NETWORK"), "none", StringComparison.OrdinalIgnoreCase)
            ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int ScreenWidth = 1080, ScreenHeight = 1920;
        public static float ScreenDpi = 420f;

        /// <summary>Exceptions and errors logged while running, for a caller to inspect.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static double time;
        static int frame;
        static bool inFrame;

        class Scheduled { public double At; public MonoBehaviour Owner; public string Method; public Action Action; }

        internal static float Time { get { return (float)time; } }
        internal static int FrameCount { get { return frame; } }

        static T ParseEnum<T>(string s, T fallback) where T : struct
        {
            T v;
            return s != null && Enum.TryParse(s, true, out v) ? v : fallback;
        }

        // ----- frames -----
        public static void Frame() { Frame(null); }

        /// <summary>One frame; input events given by the host are delivered after the new objects' Start, before the updates.</summary>
        public static void Frame(Action inputEvents)
        {
            frame++;
            time += FrameTime;
            inFrame = true;
            try
            {
                foreach (var c in Components<MonoBehaviour>(true).Where(c => !c.started)) { c.started = true; Call(c, "Start"); }
                if (inputEvents != null) Guard(inputEvents);
                foreach (var c in Components<MonoBehaviour>(true).Where(c => c.started)) { Cache(c); c.update?.Invoke(); }
                StepCoroutines(false);
                foreach (var s in scheduled.Where(s => s.At <= time).ToArray())
                {
                    scheduled.Remove(s);
                    if (s.Action != null) Guard(s.Action);
                    else if (s.Owner) Call(s.Owner, s.Method);
                }
                foreach (var c in Components<MonoBehaviour>(true)) { Cache(c); c.lateUpdate?.Invoke(); }
                // Physics steps once per frame, after LateUpdate, and FixedUpdate is never sent;
                // Unity runs FixedUpdate and its physics step before Update, at a fixed rate apart
                // from the frame rate.
                Physics2D.Step(FrameTime);
                StepCoroutines(true);
                FlushDestroy();
                Input.EndFrame();
            }
            finally { inFrame = false; }
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int n = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        static void Cache(MonoBehaviour c)
        {
            if (c.cached) return;
            c.cached = true;
            c.update = Bind(c, "Update");
            c.lateUpdate = Bind(c, "LateUpdate");
        }

        static Action Bind(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return null;
            var d = m.ReturnType == typeof(void) ? (Action)Delegate.CreateDelegate(typeof(Action), target, m) : () => m.Invoke(target, null);
            return () => Guard(() => { if ((target as Behaviour).isActiveAndEnabled) d(); });
        }

        // ----- messages -----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (methodCache.TryGetValue((type, name), out m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            return methodCache[(type, name)] = m;
        }

        /// <summary>Calls the message NAME on one component, as Unity does; true when it has one.</summary>
        internal static bool Call(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour)) return false;
            var m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            Guard(() =>
            {
                var ps = m.GetParameters();
                object result;
                try { result = m.Invoke(c, ps.Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                // Any message that returns IEnumerator starts a coroutine here, Awake included;
                // Unity reports a coroutine Awake as a script error instead of running it.
                if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine);
            });
            return true;
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.components.ToArray()) any |= Call(c, name, arg);
            return any;
        }

        /// <summary>Sends a message to every live object, as the player does for application events.</summary>
        public static void SendToAll(string name, object arg = null)
        {
            foreach (var go in LiveObjects()) Send(go, name, arg);
        }

        // ----- objects -----
        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed).ToArray(); }

        static IEnumerable<T> Components<T>(bool activeOnly) where T : Component
        {
            var list = new List<T>();
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || (activeOnly && !go.activeInHierarchy)) continue;
                foreach (var c in go.components.ToArray())
                    if (c is T t && (!activeOnly || !(c is Behaviour b) || b.enabled)) list.Add(t);
            }
            return list;
        }

        internal static Component AddComponent(GameObject go, Type type, bool awaken, bool required = true)
        {
            if (required)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (!go.components.Any(r.m_Type0.IsInstanceOfType)) AddComponent(go, r.m_Type0, awaken);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.components.Add(c);
            if (awaken && go.activeInHierarchy) Activate(c);
            return c;
        }

        internal static void Activate(Component c)
        {
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Call(c, "OnEnable");
        }

        internal static HashSet<Component> ActiveBehaviours(GameObject go)
        {
            var set = new HashSet<Component>();
            foreach (var g in GameObject.Hierarchy(go, true))
                if (g.activeInHierarchy)
                    foreach (var c in g.components) set.Add(c);
            return set;
        }

        internal static void ActivationChanged(GameObject go, HashSet<Component> before)
        {
            var now = ActiveBehaviours(go);
            foreach (var g in GameObject.Hierarchy(go, true).ToArray())
                foreach (var c in g.components.ToArray())
                {
                    if (before.Contains(c) && !now.Contains(c))
                    {
                        if (c is Behaviour b && b.enabled) Call(c, "OnDisable");
                        if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    }
                    else if (!before.Contains(c) && now.Contains(c)) Activate(c);
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b); else Call(b, "OnDisable");
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
            if (!inFrame) FlushDestroy();
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (o) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform passed here alone is only flagged destroyed and stays on its object;
            // Unity refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                var all = GameObject.Hierarchy(go, true).ToArray();
                var active = ActiveBehaviours(go);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) Dispose(c, active.Contains(c));
                go.transform.SetParent(null, true);
                foreach (var g in all) { g.destroyed = true; objects.Remove(g); }
            }
            else if (obj is Component c && !(c is Transform))
            {
                Dispose(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Dispose(Component c, bool wasActive)
        {
            if (wasActive && c is Behaviour b && b.enabled) Call(c, "OnDisable");
            if (c.awoken) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) { StopAllCoroutines(mb); CancelInvoke(mb, null); }
            c.destroyed = true;
        }

        // ----- coroutines and Invoke -----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.readyFrame = frame + 1;
                co.readyTime = y is WaitForSeconds w ? time + w.seconds : 0;
                co.endOfFrame = y is WaitForEndOfFrame;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var y = co.wait;
            if (co.endOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return time >= co.readyTime - 1e-6;
            if (y is Coroutine other) return other.done;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is AsyncOperation op) return op.isDone;
            return frame >= co.readyFrame;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.owner && Ready(co, endOfFrame)) Step(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && c.root == routine).ToArray()) Finish(co);
        }
        internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) Finish(co);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            scheduled.Add(new Scheduled { At = time + delay, Owner = owner, Method = method });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            scheduled.RemoveAll(s => ReferenceEquals(s.Owner, owner) && (method == null || s.Method == method));
        }
        internal static void Schedule(float at, Action action) { scheduled.Add(new Scheduled { At = at, Action = action }); }

        // ----- the host's input -----
        /// <summary>Presses and releases a key over two frames (Escape is the phone's back key).</summary>
        public static void Key(KeyCode key)
        {
            Input.Press(key);
            Frame();
            Input.Release(key);
            Frame();
        }

        /// <summary>The active Button whose GameObject is NAME (or ends with the path NAME, as "Item1/BuyButton").</summary>
        public static UI.Button FindButton(string path)
        {
            return Find(Components<UI.Button>(true), path);
        }

        /// <summary>The first of the items that NAME names; NAME#N names the N-th of them (from 1, in the order they were made).</summary>
        static T Find<T>(IEnumerable<T> items, string path) where T : Component
        {
            int n, hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash); else n = 1;
            return items.Where(c => PathEndsWith(c.transform, path)).ElementAtOrDefault(n - 1);
        }

        static bool PathEndsWith(Transform t, string path)
        {
            var parts = path.Split('/');
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.gameObject.name != parts[i]) return false;
            return true;
        }

        /// <summary>Clicks the button (or toggle) NAME as a touch would; false when there is none or its canvas does not take touches.</summary>
        public static bool Click(string name)
        {
            UI.Selectable button = FindButton(name);
            var toggle = button == null ? Find(Components<UI.Toggle>(true), name) : null;
            if (toggle != null) button = toggle;
            if (button == null || !button.interactable) return false;
            for (var t = button.transform; t != null; t = t.parent)
            {
                var raycaster = t.gameObject.GetComponents<UI.GraphicRaycaster>().FirstOrDefault();
                if (raycaster != null) { if (!raycaster.enabled) return false; break; }
            }
            // onClick is invoked directly, with no EventSystem raycast, so a graphic covering the
            // button does not stop the click as it would in Unity.
            Frame(() => { if (toggle != null) toggle.isOn = !toggle.isOn; else ((UI.Button)button).onClick.Invoke(); });
            return true;
        }

        /// <summary>
        /// Touches the object NAME, drags it by (dx, dy) world units and releases it, over 1.25 s. A slider is one
        /// world unit long, left to right: the drag moves its value by dx times (maxValue - minValue).
        /// </summary>
        public static bool Drag(string name, float dx, float dy)
        {
            var found = Find(objects.Where(o => !o.destroyed && o.activeInHierarchy).Select(o => o.transform), name);
            if (found == null) return false;
            var go = found.gameObject;
            var slider = go.GetComponents<UI.Slider>().FirstOrDefault();
            float from = slider != null ? slider.value : 0f;
            var cam = Camera.main;
            Vector3 start = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
            Vector3 end = cam != null ? cam.WorldToScreenPoint(go.transform.position + new Vector3(dx, dy, 0)) : start;
            const int moveFrames = 30, totalFrames = 75;
            Input.Touch(start, TouchPhase.Began);
            // The OnMouse messages go to the object without any collider hit test; Unity sends
            // them only when the pointer hits a collider on the object, and OnMouseUpAsButton only
            // when the release is over that same collider.
            Frame(() => Send(go, "OnMouseDown", null));
            for (int i = 1; i < totalFrames; i++)
            {
                var p = Vector3.Lerp(start, end, Mathf.Min(1f, i / (float)moveFrames));
                Input.Touch(p, i <= moveFrames ? TouchPhase.Moved : TouchPhase.Stationary);
                Frame(() =>
                {
                    if (go) Send(go, "OnMouseDrag", null);
                    if (slider != null && slider.isActiveAndEnabled && slider.interactable) slider.value = from + dx * Mathf.Min(1f, i / (float)moveFrames) * (slider.maxValue - slider.minValue);
                });
            }
            Input.Touch(end, TouchPhase.Ended);
            Frame(() => { if (go) { Send(go, "OnMouseUp", null); Send(go, "OnMouseUpAsButton", null); } });
            Input.Touch(end, TouchPhase.Canceled);
            return true;
        }

        /// <summary>The active texts, each with its object's name.</summary>
        public static List<KeyValuePair<string, string>> ScreenTexts()
        {
            return Components<UI.Text>(true).Select(t => new KeyValuePair<string, string>(t.gameObject.name, t.text)).ToList();
        }

        /// <summary>Sends OnApplicationQuit to every object, as the player does when the app closes.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            SendToAll("OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>Destroys every object and restarts time, scenes and input (a fresh start of the app).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear();
            coroutines.Clear();
            scheduled.Clear();
            pendingDestroy.Clear();
            time = 0; frame = 0;
            QuitRequested = false;
            Errors.Clear();
            Input.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
        }
    }
}
