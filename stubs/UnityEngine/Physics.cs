// Stand-in for Unity's physics (UnityEngine.Rigidbody, Collider, Physics): a plain box-based step, not PhysX.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }

    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int value) => new LayerMask { m_Mask = value };
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform { get { var r = rigidbody; return r != null ? r.transform : m_Collider != null ? m_Collider.transform : null; } }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal Vector3 m_RelativeVelocity;
        public Vector3 relativeVelocity => m_RelativeVelocity;
        public Rigidbody rigidbody => m_Rigidbody;
        public Transform transform => m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform;
        public GameObject gameObject => m_Collider.gameObject;
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public Collider() => Physics.s_Colliders.Add(this);
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                if (!GetBox(out var b)) return new Bounds(transform.position, Vector3.zero);
                return new Bounds(b.c, 2f * new Vector3(b.Proj(Vector3.right), b.Proj(Vector3.up), b.Proj(Vector3.forward)));
            }
        }

        internal virtual bool LocalBox(out Vector3 center, out Vector3 size) { center = size = Vector3.zero; return false; }

        // The world box: centre, half extents and radius first; the axes (a rotation walk) only when asked.
        internal bool GetBox(out Physics.Box b, bool axes = true)
        {
            b = default;
            if (!LocalBox(out var c, out var s)) return false;
            var t = transform;
            var k = t.lossyScale;
            b.c = t.TransformPoint(c);
            b.e = new Vector3(Mathf.Abs(k.x * s.x), Mathf.Abs(k.y * s.y), Mathf.Abs(k.z * s.z)) * 0.5f;
            b.r = b.e.magnitude;
            if (axes) Axes(ref b);
            return true;
        }

        internal void Axes(ref Physics.Box b)
        {
            if (b.x != Vector3.zero) return;
            var q = transform.rotation;
            b.x = q * Vector3.right;
            b.y = q * Vector3.up;
            b.z = q * Vector3.forward;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        /// <summary>
        /// Collides and answers queries as the mesh's local bounding box, with convex never read,
        /// unlike Unity, which uses the mesh triangles or, when convex, their hull.
        /// </summary>
        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            if (sharedMesh == null)
            {
                var f = GetComponent<MeshFilter>();
                if (f != null) sharedMesh = f.sharedMesh;
            }
            c = s = Vector3.zero;
            if (sharedMesh == null || sharedMesh.vertexCount == 0) return false;
            var b = sharedMesh.bounds;
            c = b.center;
            s = b.size;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Rigidbody() => Physics.s_Bodies.Add(this);
        float m_Mass = 1;
        bool m_IsKinematic;
        Vector3 m_CenterOfMass, m_InertiaTensor;
        bool m_CenterOfMassSet, m_InertiaTensorSet;

        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        /// <summary>
        /// Stored only; nothing in the step reads it, whereas Unity smooths the rendered transform
        /// between physics steps when interpolation is on.
        /// </summary>
        public RigidbodyInterpolation interpolation;

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 1e-7f); }

        public bool isKinematic
        {
            get => m_IsKinematic;
            set
            {
                m_IsKinematic = value;
                if (value) velocity = angularVelocity = Vector3.zero;
            }
        }

        public Vector3 centerOfMass
        {
            get { if (m_CenterOfMassSet) return m_CenterOfMass; Shape(Physics.Own(this), out var c, out _); return transform.InverseTransformPoint(c); }
            set { m_CenterOfMass = value; m_CenterOfMassSet = true; }
        }

        public Vector3 worldCenterOfMass { get { Shape(Physics.Own(this), out var c, out _); return c; } }

        public Vector3 inertiaTensor
        {
            get { if (m_InertiaTensorSet) return m_InertiaTensor; Shape(Physics.Own(this), out _, out var i); return i; }
            set { m_InertiaTensor = value; m_InertiaTensorSet = true; }
        }

        /// <summary>
        /// Writes the transform rotation at once here; Unity applies MoveRotation to the body
        /// during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        static float Step(ForceMode mode) => mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
        static bool ByMass(ForceMode mode) => mode == ForceMode.Force || mode == ForceMode.Impulse;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Changes velocity immediately here; Unity accumulates forces and applies them in the
            // next simulation step, so velocity read right after the call is still unchanged
            // there.
            if (!m_IsKinematic) velocity += force * (Step(mode) / (ByMass(mode) ? m_Mass : 1f));
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            if (ByMass(mode))
            {
                Shape(Physics.Own(this), out _, out var inertia);
                var r = transform.rotation * inertiaTensorRotation;
                var l = Quaternion.Inverse(r) * torque;
                torque = r * new Vector3(Div(l.x, inertia.x), Div(l.y, inertia.y), Div(l.z, inertia.z));
            }
            angularVelocity += torque * Step(mode);
        }

        static float Div(float a, float b) => b > 1e-12f ? a / b : 0f;

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            // upwardsModifier is ignored and the push runs straight from the blast point through
            // the centre of mass with no spin; Unity shifts the blast point by the modifier to add
            // lift and can add torque.
            var d = worldCenterOfMass - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 1e-6f ? d / dist : Vector3.up) * (explosionForce * k), mode);
        }

        // World centre of mass and principal inertia, from the body's colliders (volume-weighted boxes) unless set.
        internal void Shape(List<Physics.Entry> own, out Vector3 com, out Vector3 inertia)
        {
            var t = transform;
            var rot = t.rotation;
            Vector3 sum = Vector3.zero, lo = Vector3.zero, hi = Vector3.zero;
            float vol = 0;
            foreach (var e in own)
            {
                if (e.col.isTrigger) continue;
                var b = e.Box;
                float v = Mathf.Max(b.e.x * b.e.y * b.e.z, 1e-6f);
                var lc = Quaternion.Inverse(rot) * (b.c - t.position);
                var le = new Vector3(b.Proj(rot * Vector3.right), b.Proj(rot * Vector3.up), b.Proj(rot * Vector3.forward));
                var l0 = lc - le;
                var h0 = lc + le;
                lo = vol == 0 ? l0 : Vector3.Min(lo, l0);
                hi = vol == 0 ? h0 : Vector3.Max(hi, h0);
                sum += b.c * v;
                vol += v;
            }
            com = m_CenterOfMassSet ? t.TransformPoint(m_CenterOfMass) : vol > 0 ? sum / vol : t.position;
            if (m_InertiaTensorSet) { inertia = m_InertiaTensor; return; }
            // The inertia is that of one solid box spanning all the body's colliders, whereas
            // Unity derives the tensor from each collider's own shape.
            var s = vol > 0 ? hi - lo : Vector3.one;
            inertia = m_Mass / 12f * new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y);
        }

        internal void Integrate(float dt, List<Physics.Entry> own, Physics.Grid all)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + angularDrag * dt);
            var t = transform;
            var d = velocity * dt;
            if (detectCollisions) d = Physics.Sweep(this, own, all, d);
            if (angularVelocity.sqrMagnitude > 1e-12f)
            {
                Shape(own, out var com, out _);
                var q = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized);
                t.position = com + q * (t.position - com);
                t.rotation = q * t.rotation;
            }
            if (d != Vector3.zero) t.position += d;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Skin = 0.01f;
        static readonly Vector3 s_DefaultGravity = new Vector3(0, -9.81f, 0);

        public static Vector3 gravity { get; set; } = s_DefaultGravity;

        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static HashSet<Pair> s_Touching = new HashSet<Pair>(), s_Triggering = new HashSet<Pair>();

        internal struct Box
        {
            public Vector3 c, x, y, z, e;
            public float r;
            public Vector3 Axis(int i) => i == 0 ? x : i == 1 ? y : z;
            public float Ext(int i) => i == 0 ? e.x : i == 1 ? e.y : e.z;
            public float Proj(Vector3 n) => e.x * Mathf.Abs(Vector3.Dot(x, n)) + e.y * Mathf.Abs(Vector3.Dot(y, n)) + e.z * Mathf.Abs(Vector3.Dot(z, n));
        }

        internal class Entry
        {
            public Collider col;
            public Rigidbody body;
            public Box box;
            public bool solid;
            public Box Box { get { col.Axes(ref box); return box; } }
        }

        // Broad phase for the step: small boxes bucketed by their centre on a horizontal grid, big ones always tested.
        internal class Grid
        {
            const float Cell = 16f;
            readonly Dictionary<(int, int), List<Entry>> cells = new Dictionary<(int, int), List<Entry>>();
            readonly List<Entry> big = new List<Entry>(), all;

            static int I(float v) => Mathf.FloorToInt(v / Cell);

            public Grid(List<Entry> all)
            {
                this.all = all;
                foreach (var e in all)
                {
                    if (e.box.r > Cell) { big.Add(e); continue; }
                    var k = (I(e.box.c.x), I(e.box.c.z));
                    if (!cells.TryGetValue(k, out var l)) cells[k] = l = new List<Entry>();
                    l.Add(e);
                }
            }

            public IEnumerable<Entry> Near(Vector3 c, float r)
            {
                int x0 = I(c.x - r - Cell), x1 = I(c.x + r + Cell), z0 = I(c.z - r - Cell), z1 = I(c.z + r + Cell);
                if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > cells.Count) { foreach (var e in all) yield return e; yield break; }
                foreach (var e in big) yield return e;
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                        if (cells.TryGetValue((x, z), out var l))
                            foreach (var e in l) yield return e;
            }
        }

        readonly struct Pair : IEquatable<Pair>
        {
            readonly object a, b;
            public Pair(object x, object y) { a = x; b = y; }
            public bool Equals(Pair p) => ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b) || ReferenceEquals(a, p.b) && ReferenceEquals(b, p.a);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        // Live (not destroyed, active) members of a registry; components register when constructed (AddComponent, Instantiate).
        static List<T> Live<T>(List<T> registry) where T : Component
        {
            registry.RemoveAll(c => c.destroyed);
            return registry.FindAll(c => c.gameObject.activeInHierarchy);
        }

        static List<Entry> Gather(List<Rigidbody> bodies)
        {
            var all = new List<Entry>();
            var at = new Dictionary<Transform, Rigidbody>();
            foreach (var rb in bodies) at.TryAdd(rb.transform, rb);
            foreach (var c in Live(s_Colliders))
            {
                if (!c.enabled || !c.GetBox(out var b, false)) continue;
                Rigidbody body = null;
                for (var t = c.transform; t is not null && !at.TryGetValue(t, out body); t = t.parent) { }
                all.Add(new Entry { col = c, body = body, box = b, solid = body == null || body.detectCollisions });
            }
            return all;
        }

        internal static List<Entry> Own(Rigidbody rb)
        {
            var own = new List<Entry>();
            foreach (var c in rb.GetComponentsInChildren<Collider>())
                if (c.enabled && ReferenceEquals(c.attachedRigidbody, rb) && c.GetBox(out var b))
                    own.Add(new Entry { col = c, body = rb, box = b, solid = rb.detectCollisions });
            return own;
        }

        internal static void ResetState()
        {
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Touching.Clear();
            s_Triggering.Clear();
            gravity = s_DefaultGravity;
        }

        internal static void Simulate(float dt)
        {
            var bodies = Live(s_Bodies);
            var all = Gather(bodies);
            var map = new Dictionary<Rigidbody, List<Entry>>();
            foreach (var rb in bodies) map[rb] = new List<Entry>();
            foreach (var e in all)
                if (e.body != null && map.TryGetValue(e.body, out var l)) l.Add(e);

            var grid = new Grid(all);
            foreach (var kv in map)
                if (!kv.Key.isKinematic) kv.Key.Integrate(dt, kv.Value, grid);
            foreach (var e in all)
                if (e.body != null) e.col.GetBox(out e.box, false);
            grid = new Grid(all);

            var touching = new HashSet<Pair>();
            var triggering = new HashSet<Pair>();
            var events = new List<(Entry, Entry, Vector3, bool)>();
            foreach (var kv in map)
            {
                var rb = kv.Key;
                if (!rb.detectCollisions) continue;
                bool dynamic = !rb.isKinematic;
                foreach (var e in kv.Value)
                {
                    foreach (var o in grid.Near(e.box.c, e.box.r + Skin))
                    {
                        if (ReferenceEquals(o.body, rb) || !o.solid) continue;
                        bool trigger = e.col.isTrigger || o.col.isTrigger;
                        if (!trigger && !dynamic) continue;
                        float r = e.box.r + o.box.r + Skin;
                        if ((e.box.c - o.box.c).sqrMagnitude > r * r) continue;
                        float depth = Sat(e.Box, o.Box, out var n);
                        if (depth <= -Skin) continue;
                        var key = new Pair(e.col, o.col);
                        if (trigger)
                        {
                            if (triggering.Add(key) && !s_Triggering.Contains(key)) events.Add((e, o, Vector3.zero, true));
                            continue;
                        }
                        var rel = rb.velocity - (o.body != null ? o.body.velocity : Vector3.zero);
                        if (touching.Add(key) && !s_Touching.Contains(key)) events.Add((e, o, rel, false));
                        Resolve(rb, o.body, n, depth, map);
                    }
                }
            }
            s_Touching = touching;
            s_Triggering = triggering;

            // Only Enter messages are sent; pairs that stay in contact or separate raise nothing,
            // unlike Unity, which also sends the Stay and Exit collision and trigger messages.
            foreach (var (e, o, rel, trigger) in events)
            {
                if (trigger)
                {
                    Send(e, "OnTriggerEnter", o.col);
                    Send(o, "OnTriggerEnter", e.col);
                }
                else
                {
                    Send(e, "OnCollisionEnter", new Collision { m_Collider = o.col, m_Rigidbody = o.body, m_RelativeVelocity = rel });
                    Send(o, "OnCollisionEnter", new Collision { m_Collider = e.col, m_Rigidbody = e.body, m_RelativeVelocity = -rel });
                }
            }
        }

        static void Send(Entry e, string message, object arg)
        {
            if (e.col == null) return;
            var g = e.col.gameObject;
            g.SendUnityMessage(message, arg);
            if (e.body != null && !ReferenceEquals(e.body.gameObject, g)) e.body.gameObject.SendUnityMessage(message, arg);
        }

        /// <summary>
        /// Contacts only push bodies apart and cancel approaching normal velocity, with no bounce
        /// or friction, unlike Unity, which applies the colliders' physic material friction and
        /// bounciness.
        /// </summary>
        static void Resolve(Rigidbody a, Rigidbody b, Vector3 n, float depth, Dictionary<Rigidbody, List<Entry>> map)
        {
            float ia = 1f / a.mass, ib = b != null && !b.isKinematic ? 1f / b.mass : 0f, sum = ia + ib;
            if (depth > 0)
            {
                Shift(a, n * (depth * ia / sum), map);
                if (ib > 0) Shift(b, n * (-depth * ib / sum), map);
            }
            float vn = Vector3.Dot(a.velocity - (b != null ? b.velocity : Vector3.zero), n);
            if (vn < 0)
            {
                a.velocity -= n * (vn * ia / sum);
                if (ib > 0) b.velocity += n * (vn * ib / sum);
            }
        }

        static void Shift(Rigidbody rb, Vector3 v, Dictionary<Rigidbody, List<Entry>> map)
        {
            rb.transform.position += v;
            if (map.TryGetValue(rb, out var own))
                foreach (var e in own) e.box.c += v;
        }

        // Fast bodies: stop at the first solid collider on the path (a box cast of each of their colliders).
        internal static Vector3 Sweep(Rigidbody rb, List<Entry> own, Grid grid, Vector3 d)
        {
            // Every moving body that detects collisions is swept like this, unlike Unity, whose
            // bodies default to discrete detection and can pass through thin colliders at speed.
            float len = d.magnitude, min = float.MaxValue;
            foreach (var e in own)
                if (!e.col.isTrigger) min = Mathf.Min(min, Mathf.Min(e.box.e.x, Mathf.Min(e.box.e.y, e.box.e.z)));
            if (len <= min) return d;
            var dir = d / len;
            float best = len;
            foreach (var e in own)
            {
                if (e.col.isTrigger) continue;
                foreach (var o in grid.Near(e.box.c + d * 0.5f, len * 0.5f + e.box.r))
                {
                    if (ReferenceEquals(o.body, rb) || !o.solid || o.col.isTrigger || !Near(e.box.c, dir, best, o.box.c, e.box.r + o.box.r)) continue;
                    if (RayBox(e.box.c, dir, o.Box, Grow(e.Box, o.Box), out float t, out _) && t < best) best = t;
                }
            }
            return best < len ? dir * Mathf.Min(best + 2f * Skin, len) : d;
        }

        static Vector3 Grow(in Box cast, in Box target) => new Vector3(cast.Proj(target.x), cast.Proj(target.y), cast.Proj(target.z));

        static bool Near(Vector3 o, Vector3 dir, float len, Vector3 c, float r)
        {
            float t = Mathf.Clamp(Vector3.Dot(c - o, dir), 0f, len);
            return (o + dir * t - c).sqrMagnitude <= r * r;
        }

        // Overlap of two boxes by separating axes: the smallest overlap and the axis pushing a out of b (negative: apart).
        static float Sat(in Box a, in Box b, out Vector3 n)
        {
            float depth = float.MaxValue;
            n = Vector3.up;
            var d = a.c - b.c;
            for (int i = 0; i < 15; i++)
            {
                var ax = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
                float l = ax.sqrMagnitude;
                if (l < 1e-6f) continue;
                ax /= Mathf.Sqrt(l);
                float dist = Vector3.Dot(d, ax);
                float o = a.Proj(ax) + b.Proj(ax) - Mathf.Abs(dist) + (i < 6 ? 0f : 1e-3f);
                if (o < depth)
                {
                    depth = o;
                    n = dist < 0 ? -ax : ax;
                }
            }
            return depth;
        }

        // A ray against a box grown by `grow` on its own axes; a ray starting inside misses.
        static bool RayBox(Vector3 o, Vector3 d, in Box b, Vector3 grow, out float t, out Vector3 n)
        {
            t = 0;
            n = Vector3.zero;
            float far = float.MaxValue;
            bool inside = true;
            var p = o - b.c;
            for (int i = 0; i < 3; i++)
            {
                var a = b.Axis(i);
                float e = b.Ext(i) + (i == 0 ? grow.x : i == 1 ? grow.y : grow.z);
                float pp = Vector3.Dot(p, a), dd = Vector3.Dot(d, a);
                if (Mathf.Abs(pp) > e) inside = false;
                if (Mathf.Abs(dd) < 1e-9f)
                {
                    if (Mathf.Abs(pp) > e) return false;
                    continue;
                }
                float t1 = (-e - pp) / dd, t2 = (e - pp) / dd;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > t) { t = t1; n = dd > 0 ? -a : a; }
                if (t2 < far) far = t2;
                if (t > far) return false;
            }
            return !inside;
        }

        static bool Accepts(Collider c, int layerMask, out Box b)
        {
            b = default;
            return c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.GetBox(out b, false);
        }

        static bool Solid(Collider c)
        {
            var body = c.attachedRigidbody;
            return body == null || body.detectCollisions;
        }

        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool boxCast, Box cast, out RaycastHit hit)
        {
            hit = default;
            var dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            foreach (var c in Live(s_Colliders))
            {
                if (!Accepts(c, layerMask, out var b) || !Near(origin, dir, best, b.c, b.r + cast.r)) continue;
                c.Axes(ref b);
                if (!RayBox(origin, dir, b, boxCast ? Grow(cast, b) : Vector3.zero, out float t, out var n) || t > best || !Solid(c)) continue;
                best = t;
                hit.m_Collider = c;
                hit.distance = t;
                hit.normal = n;
                hit.point = origin + dir * t - (boxCast ? n * cast.Proj(n) : Vector3.zero);
            }
            return hit.m_Collider != null;
        }

        static Box MakeBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            var e = new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z));
            return new Box { c = center, x = orientation * Vector3.right, y = orientation * Vector3.up, z = orientation * Vector3.forward, e = e, r = e.magnitude };
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray.origin, ray.direction, maxDistance, layerMask, false, default, out hitInfo);

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(center, direction, maxDistance, layerMask, true, MakeBox(center, halfExtents, orientation), out hitInfo);

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask = DefaultRaycastLayers)
        {
            var a = MakeBox(center, halfExtents, orientation);
            foreach (var c in Live(s_Colliders))
            {
                if (!Accepts(c, layermask, out var b)) continue;
                float r = a.r + b.r;
                if ((a.c - b.c).sqrMagnitude > r * r) continue;
                c.Axes(ref b);
                if (Sat(a, b, out _) > 0 && Solid(c)) return true;
            }
            return false;
        }
    }
}
