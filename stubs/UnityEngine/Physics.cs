// Stand-in for the engine's physics: layers, sphere/box colliders, queries, Rigidbody integration and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static void SetLayerName(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static string LayerToName(int layer) => names[layer] ?? "";
        public static int GetMask(params string[] layers) => layers.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        internal int slot = -1, id;
        internal Vector3 at;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                    if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
                return null;
            }
        }
        internal override void OnAttach() => Physics.Register(this);
        internal override void OnRemove() => Physics.Unregister(this);
        internal bool Live => enabled && gameObject.activeInHierarchy;
        internal bool body;
        internal float Half => Math.Max(Radius, Extent.x);
        internal virtual Vector3 Extent => Vector3.zero;
        internal virtual float Radius => 0;
        internal Vector3 Closest(Vector3 p) => at + Clamp(p - at, Extent);
        /// <summary>
        /// Boxes ignore the transform's rotation and scale, so each one stays axis-aligned at its
        /// given size, unlike Unity, where colliders turn and scale with their object.
        /// </summary>
        static Vector3 Clamp(Vector3 v, Vector3 e) => new Vector3(Mathf.Clamp(v.x, -e.x, e.x), Mathf.Clamp(v.y, -e.y, e.y), Mathf.Clamp(v.z, -e.z, e.z));
        internal bool Touches(Vector3 c, float r) { float d = r + Radius; return (Closest(c) - c).sqrMagnitude <= d * d; }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Extent => size * 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag, mass = 1;
        Vector3 accel, change;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) accel += force;
            else change += force;
        }

        internal override void OnAttach() => Physics.bodies.Add(this);
        internal override void OnRemove() => Physics.bodies.Remove(this);

        internal void Step(float dt)
        {
            // No gravity is added here, unlike Unity, where a new Rigidbody falls by default. Drag
            // scales the velocity by 1 - drag*dt, floored at 0.
            velocity += accel * dt + change;
            accel = change = Vector3.zero;
            velocity *= Mathf.Max(0, 1 - drag * dt);
            transform.position += velocity * dt;
        }
    }

    public static class Physics
    {
        static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static int ids;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Register(Collider c)
        {
            c.slot = colliders.Count;
            c.id = ids++;
            colliders.Add(c);
        }

        internal static void Unregister(Collider c)
        {
            if (c.slot < 0) return;
            var last = colliders[colliders.Count - 1];
            colliders[c.slot] = last;
            last.slot = c.slot;
            colliders.RemoveAt(colliders.Count - 1);
            c.slot = -1;
        }

        internal static void Reset()
        {
            foreach (var c in colliders) c.slot = -1;
            colliders.Clear();
            bodies.Clear();
            touching.Clear();
        }

        static bool Pick(Collider c, int mask, bool triggers)
        {
            if ((mask & 1 << c.gameObject.layer) == 0 || !triggers && c.isTrigger) return false;
            // The center offset is added without the transform's rotation or scale, unlike Unity,
            // which places it in the object's local space.
            c.at = c.transform.position + c.center;
            return true;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int n = 0;
            foreach (var c in colliders)
            {
                if (n == results.Length) break;
                if (Pick(c, layerMask, queryTriggerInteraction != QueryTriggerInteraction.Ignore) && c.Touches(position, radius) && c.Live) results[n++] = c;
            }
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var d = direction.normalized;
            if (d == Vector3.zero) return false;
            foreach (var c in colliders)
                if (Pick(c, layerMask, true) && Hit(c, origin, d, maxDistance) && c.Live) return true;
            return false;
        }

        static bool Hit(Collider c, Vector3 o, Vector3 d, float max)
        {
            if (c is SphereCollider s)
            {
                var oc = o - c.at;
                float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - s.radius * s.radius;
                if (q <= 0) return false;
                float disc = b * b - q;
                return disc >= 0 && b < 0 && -b - Mathf.Sqrt(disc) <= max;
            }
            var e = c.Extent;
            var lo = c.at - e;
            var hi = c.at + e;
            if ((c.Closest(o) - o).sqrMagnitude == 0) return false;
            double t0 = 0, t1 = max;
            for (int i = 0; i < 3; i++)
            {
                double oi = o[i], di = d[i], l = lo[i], h = hi[i];
                if (Math.Abs(di) < 1e-9) { if (oi < l || oi > h) return false; continue; }
                double a = (l - oi) / di, bb = (h - oi) / di;
                t0 = Math.Max(t0, Math.Min(a, bb));
                t1 = Math.Min(t1, Math.Max(a, bb));
                if (t0 > t1) return false;
            }
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (var r in bodies.ToArray()) if (r.gameObject.activeInHierarchy) r.Step(dt);
            var solid = colliders.Where(c => Pick(c, -1, false) && c.Live).ToLookup(c => c.attachedRigidbody);
            // Bodies are pushed only out of colliders that have no Rigidbody, so two Rigidbodies
            // pass through each other, unlike in Unity, where they collide.
            foreach (var body in solid.Where(g => g.Key != null))
                foreach (var c in body)
                    foreach (var w in solid[null])
                        Push(body.Key, c, Out(c, w));
            var live = colliders.Where(c => Pick(c, -1, true) && c.Live).OrderBy(c => c.at.x - c.Half).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var c in live) c.body = c.attachedRigidbody != null;
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length && live[j].at.x - live[j].Half <= live[i].at.x + live[i].Half; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || !(a.body || b.body) || !a.Live || !b.Live || !Overlap(a, b)) continue;
                    var key = a.id < b.id ? (a, b) : (b, a);
                    now.Add(key);
                    // A pair is reported only in the step where it starts to overlap. Nothing is
                    // sent while it stays or when it separates, unlike Unity's OnTriggerStay and
                    // OnTriggerExit.
                    if (!touching.Contains(key))
                    {
                        Engine.SendTrigger(a.gameObject, b);
                        Engine.SendTrigger(b.gameObject, a);
                    }
                }
            touching = now;
        }

        // Moves the body by push and drops the part of its velocity that goes against push.
        static void Push(Rigidbody r, Collider c, Vector3 push)
        {
            if (push == Vector3.zero) return;
            r.transform.position += push;
            c.at += push;
            var n = push.normalized;
            r.velocity -= n * Mathf.Min(0, Vector3.Dot(r.velocity, n));
        }

        // The shortest move that takes a out of b: along the line between a sphere and the nearest
        // point of b, else along the axis of least overlap.
        static Vector3 Out(Collider a, Collider b)
        {
            if (a is BoxCollider && b is SphereCollider) return -Out(b, a);
            var d = a.at - b.Closest(a.at);
            float r = a.Radius + b.Radius, m = d.magnitude, least = float.MaxValue;
            if (a is SphereCollider && m > 0) return m < r ? d * ((r - m) / m) : Vector3.zero;
            var push = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = a.Extent[i] + b.Extent[i] + r - Math.Abs(a.at[i] - b.at[i]);
                if (o <= 0) return Vector3.zero;
                if (o < least)
                {
                    least = o;
                    push = new Vector3(i == 0 ? 1 : 0, i == 1 ? 1 : 0, i == 2 ? 1 : 0) * (a.at[i] < b.at[i] ? -o : o);
                }
            }
            return push;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider s) return b.Touches(a.at, s.radius);
            if (b is SphereCollider t) return a.Touches(b.at, t.radius);
            var d = a.at - b.at;
            var e = a.Extent + b.Extent;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }
    }
}
