// Stand-in for Unity's player loop: frames, lifecycle messages (Awake ... OnDestroy), coroutines, destroys, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives a simulated player loop over the registered objects, components and coroutines. Each
    /// Frame advances the clocks and processes input. It then calls Start for newly ready
    /// components, repeating so that ones created during Start also start. Next it runs each due
    /// FixedUpdate step followed by a physics step, then Update, coroutines, LateUpdate, UI
    /// rebuilds, queued destroys and any requested scene rebuild, in that order. Lifecycle messages
    /// are found by reflection and cached per type and name, and exceptions they throw are logged.
    /// Reset clears all objects and restores time, input, cursor and physics state.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static int pendingScene = -1;

        public static Action<int> SceneBuilder;
        public static bool QuitRequested;
        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform._parent is null) yield return go;
            }
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time._deltaTime = deltaTime * Time.timeScale;
            Time._time += Time._deltaTime;
            Time.unscaledTime += deltaTime;
            Time.frameCount++;
            UnityEngine.InputSystem.InputSystem.ProcessFrame();
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (var c in components.ToArray())
                    if (!c.started && !c.destroyed && c.enabledState && c.IsEnabled && c.gameObject.activeInHierarchy)
                    {
                        c.started = true;
                        if (!Has(c, "Start")) continue;
                        any = true;
                        if (Call(c, "Start", null) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                    }
                if (!any) break;
            }
            // Unlike Unity, which limits catch-up with Time.maximumDeltaTime, this loop has no
            // cap, so a long deltaTime runs as many FixedUpdate and physics steps as fit into it.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time._time && Time.fixedDeltaTime > 0)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                try { Run("FixedUpdate"); }
                finally { Time.inFixed = false; }
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Run("Update");
            foreach (var co in coroutines.ToArray()) if (!co.done && co.resumeFrame <= Time.frameCount) Step(co);
            coroutines.RemoveAll(co => co.done);
            Run("LateUpdate");
            UnityEngine.UI.Graphic.RebuildDirty();
            var doomed = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (var o in doomed) DestroyNow(o);
            if (pendingScene >= 0)
            {
                int n = pendingScene;
                DestroyAll(true);
                SceneBuilder?.Invoke(n);
            }
        }

        static void Run(string message)
        {
            foreach (var c in components.ToArray())
                if (c.started && !c.destroyed && Has(c, message) && c.IsEnabled && c.gameObject.activeInHierarchy) Call(c, message, null);
        }

        public static void Reset()
        {
            DestroyAll(false);
            Time.ResetAll();
            QuitRequested = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            UnityEngine.InputSystem.InputSystem.ResetState();
            Physics.ResetState();
        }

        static void DestroyAll(bool messages)
        {
            pendingDestroys.Clear();
            pendingScene = -1;
            if (messages) foreach (var go in RootObjects) DestroyNow(go);
            foreach (var c in components) c.destroyed = true;
            foreach (var go in objects) go.destroyed = true;
            foreach (var co in coroutines) co.done = true;
            objects.Clear(); components.Clear(); coroutines.Clear();
        }

        // ---- lifecycle ----
        internal static void Activate(Component c)
        {
            if (!c.awoken) { c.awoken = true; Call(c, "Awake", null); }
            if (!c.destroyed && c.IsEnabled && !c.enabledState && c.gameObject.activeInHierarchy) Enable(c);
        }
        internal static void Enable(Component c) { c.enabledState = true; Call(c, "OnEnable", null); }
        internal static void Disable(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            Call(c, "OnDisable", null);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (active)
            {
                if (!go.activeInHierarchy) return;
                foreach (var c in go.components.ToArray()) if (!c.destroyed && c.gameObject.activeInHierarchy) Activate(c);
                foreach (var t in go.transform.children.ToArray()) if (t.gameObject._activeSelf) ActivationChanged(t.gameObject, true);
            }
            else
            {
                foreach (var c in go.components.ToArray())
                {
                    Disable(c);
                    StopCoroutines(c);
                }
                foreach (var t in go.transform.children.ToArray()) if (t.gameObject._activeSelf) ActivationChanged(t.gameObject, false);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                go.transform._parent?.children.Remove(go.transform);
                go.transform._parent = null;
                DestroyTree(go);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                if (c.gameObject.activeInHierarchy) Disable(c);
                StopCoroutines(c);
                if (c.awoken) Call(c, "OnDestroy", null);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                StopCoroutines(c);
                if (c.awoken && !c.destroyed) Call(c, "OnDestroy", null);
                c.destroyed = true;
                components.Remove(c);
            }
            go.destroyed = true;
            objects.Remove(go);
            foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
        }

        // ---- coroutines ----
        static void StopCoroutines(Component c) { foreach (var co in coroutines) if (co.owner == c) co.done = true; }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed) { co.done = true; return; }
                if (co.waitFor != null && !co.waitFor.done) { co.resumeFrame = Time.frameCount + 1; return; }
                co.waitFor = null;
                var e = co.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogError(ex); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                switch (e.Current)
                {
                    case IEnumerator inner: co.stack.Push(inner); continue;
                    case Coroutine other: co.waitFor = other; co.resumeFrame = Time.frameCount + 1; return;
                    default: co.resumeFrame = Time.frameCount + 1; return;
                }
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        static MethodInfo Find(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= (withArg ? 1 : 0)) { m = x; break; }
            return methods[(type, name, withArg)] = m;
        }

        static bool Has(Component c, string name) => Find(c.GetType(), name, false) != null;

        internal static object Call(Object target, string name, object arg)
        {
            var m = Find(target.GetType(), name, arg != null);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); return null; }
        }
    }

    public static class Time
    {
        internal static float _deltaTime, _time;
        internal static bool inFixed;
        public static float deltaTime => inFixed ? fixedDeltaTime : _deltaTime;
        public static float time => inFixed ? fixedTime : _time;
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static void ResetAll()
        {
            _deltaTime = _time = 0; inFixed = false;
            unscaledDeltaTime = unscaledTime = fixedTime = 0; frameCount = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f;
        }
    }
}
