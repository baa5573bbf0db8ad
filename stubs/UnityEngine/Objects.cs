// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        /// <summary>
        /// Any two dead references compare equal here, even two different destroyed objects; Unity
        /// compares two non-null references by instance id, so only a destroyed object against null
        /// counts as equal there.
        /// </summary>
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Plain reference equality here, so a destroyed object's Equals(null) is false, unlike
        /// Unity, where Equals follows the same null rules as ==.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) { if (Alive(obj)) EngineHost.pendingDestroys.Add(obj); }

        public static T FindObjectOfType<T>() where T : class { var a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : class
        {
            var list = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (var go in EngineHost.objects) if (!go.destroyed && go.activeInHierarchy) list.Add(go as T);
            }
            else
            {
                foreach (var c in EngineHost.components) if (!c.destroyed && c is T t && c.gameObject.activeInHierarchy) list.Add(t);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool _activeSelf = true;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Transform(), true) { }
        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (var t in types) AddComponent(t);
        }
        internal GameObject(string name, Transform t, bool register)
        {
            _name = name;
            transform = t;
            t.gameObject = this;
            components.Add(t);
            if (register) { EngineHost.objects.Add(this); EngineHost.components.Add(t); }
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; !ReferenceEquals(t, null); t = t._parent) if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }
        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            EngineHost.components.Add(c);
            if (activeInHierarchy) EngineHost.Activate(c);
            return c;
        }

        void ReplaceTransform(Transform n)
        {
            var o = transform;
            n.gameObject = this;
            n._lp = o._lp; n._lr = o._lr; n._ls = o._ls;
            n._parent = o._parent;
            if (!ReferenceEquals(o._parent, null)) o._parent.children[o._parent.children.IndexOf(o)] = n;
            n.children.AddRange(o.children);
            foreach (var c in n.children) c._parent = n;
            components[0] = n;
            transform = n;
            int i = EngineHost.components.IndexOf(o);
            if (i >= 0) EngineHost.components[i] = n;
            o.destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(transform, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(Transform t, List<T> l, bool inactive)
        {
            var go = t.gameObject;
            if (!inactive && !go.activeInHierarchy) return;
            foreach (var c in go.components) if (!c.destroyed && c is T x) l.Add(x);
            foreach (var ch in t.children) Collect(ch, l, inactive);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; !ReferenceEquals(t, null); t = t._parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.objects) if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal void SendUnityMessage(string name, object arg)
        {
            foreach (var c in components.ToArray())
                if (!c.destroyed && c is MonoBehaviour) EngineHost.Call(c, name, arg);
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledState, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal override bool IsEnabled => _enabled;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    if (value) EngineHost.Enable(this); else EngineHost.Disable(this);
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine waitFor;
        internal int resumeFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            co.stack.Push(routine);
            EngineHost.coroutines.Add(co);
            EngineHost.Step(co);
            return co;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in EngineHost.coroutines) if (co.owner == this && co.routine == routine) co.done = true;
        }
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            EngineHost.Call(o, "Awake", null);
            EngineHost.Call(o, "OnEnable", null);
            return o;
        }
    }

    static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, Vector3 pos, Quaternion rot)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var made = new List<GameObject>();
            var root = CopyTree(src, null, map, pairs, made);
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            root._name = src.name + "(Clone)";
            bool active = root._activeSelf;
            root._activeSelf = false;
            foreach (var go in made) { EngineHost.objects.Add(go); EngineHost.components.AddRange(go.components); }
            var rt = root.transform;
            rt.SetParent(parent, false);
            rt.position = pos;
            rt.rotation = rot;
            root.SetActive(active);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs, List<GameObject> made)
        {
            var st = s.transform;
            var t = (Transform)Activator.CreateInstance(st.GetType(), true);
            var go = new GameObject(s._name, t, false) { _activeSelf = s._activeSelf, layer = s.layer, tag = s.tag };
            made.Add(go);
            t._lp = st._lp; t._lr = st._lr; t._ls = st._ls;
            if (!ReferenceEquals(parent, null)) { t._parent = parent; parent.children.Add(t); }
            map[s] = go; map[st] = t;
            pairs.Add((st, t));
            foreach (var c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st.children) if (!ch.gameObject.destroyed) CopyTree(ch.gameObject, t, map, pairs, made);
            return go;
        }

        static bool Core(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        static void CopyFields(object a, object b, Dictionary<object, object> map)
        {
            for (var t = b.GetType(); t != null && !Core(t); t = t.BaseType)
            {
                bool stub = t.Assembly == stubs;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (stub || Serialized(f)) f.SetValue(b, Copy(f.GetValue(a), map));
            }
        }

        static bool Serialized(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly
            && !f.IsDefined(typeof(NonSerializedAttribute)) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == stubs) return !t.IsInterface;
            if (t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
            return Ser(t);
        }

        static bool Ser(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static object Copy(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string: return v;
                case Delegate d:
                    Delegate r = null;
                    foreach (var i in d.GetInvocationList())
                        r = Delegate.Combine(r, i.Target != null && map.TryGetValue(i.Target, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, i.Method) : i);
                    return r;
                case Array a:
                    var na = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < na.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var x in (IList)v) nl.Add(Copy(x, map));
                return nl;
            }
            if (!Ser(t) || (t.Namespace ?? "").StartsWith("System")) return v;
            var n = memberwise.Invoke(v, null);
            map[v] = n;
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(n, Copy(f.GetValue(v), map));
            return n;
        }
    }
}
