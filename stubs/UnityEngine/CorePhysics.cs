// Stand-in for the Unity engine's physics, plain: rigidbodies move by their velocity each fixed step (with gravity),
// forces change velocity, sphere and box colliders overlap to send trigger and collision messages, and rays,
// lines and spheres are cast against them. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

    public partial class Rigidbody : Component
    {
        public Vector3 angularVelocity, centerOfMass;
        Vector3 v;
        // Setting a velocity wakes a sleeping body, as in the engine.
        public Vector3 velocity { get { return v; } set { v = value; if (value != Vector3.zero) sleeping = false; } }
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, freezeRotation;
        public RigidbodyConstraints constraints;
        bool sleeping;
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
        public bool IsSleeping() { return sleeping; }
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: velocity += f * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: velocity += f * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Torque is divided by mass, while Unity divides by the body's inertia tensor.
            angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? t / (mode == ForceMode.Impulse ? mass : 1) : t * (Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1));
        }
        public void AddExplosionForce(float force, Vector3 pos, float radius, float upwards = 0, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = transform.position - pos;
            float dist = d.magnitude;
            if (radius > 0 && dist > radius) return;
            float f = radius > 0 ? force * (1 - dist / radius) : force;
            // The upwards amount is added to the push direction, while Unity lowers the explosion
            // point by it; a radius of 0 gives the full force at any distance.
            AddForce((d.normalized + Vector3.up * upwards).normalized * f, mode);
        }
        internal void Integrate(float dt)
        {
            if (isKinematic || sleeping) return;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1 - drag * dt);
            angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
            transform.position += velocity * dt;
            if (!freezeRotation && constraints != RigidbodyConstraints.FreezeRotation && angularVelocity.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public partial class ConstantForce : Behaviour
    {
        public Vector3 force, relativeForce, torque;
    }

    public partial class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Vector3 center;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual float Radius { get { return 0; } }
        internal virtual Vector3 HalfExtents { get { return Vector3.zero; } }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal bool IsSphere { get { return this is SphereCollider; } }
        internal Bounds Box
        {
            get
            {
                Vector3 c = WorldCenter, e;
                if (IsSphere) e = Vector3.one * Radius;
                else
                {
                    Vector3 h = HalfExtents; Quaternion r = transform.rotation;
                    Vector3 ax = r * Vector3.right * h.x, ay = r * Vector3.up * h.y, az = r * Vector3.forward * h.z;
                    e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                }
                return new Bounds { min = c - e, max = c + e };
            }
        }
        internal Vector3 ClosestPoint(Vector3 p)
        {
            if (IsSphere) { Vector3 d = p - WorldCenter; return d.sqrMagnitude <= Radius * Radius ? p : WorldCenter + d.normalized * Radius; }
            Bounds b = Box;
            return new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
        }
    }
    internal struct Bounds { public Vector3 min, max; }

    public partial class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfExtents { get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f; } }
    }
    public partial class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 offset;
    }
    // 2D: boxes in the x-y plane; overlaps with a trigger send OnTriggerEnter2D when a Rigidbody2D is involved.
    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal bool Overlaps(BoxCollider2D o)
        {
            Vector3 a = transform.position + (Vector3)offset, b = o.transform.position + (Vector3)o.offset;
            // Only position, offset and size are used, so scale and rotation are ignored, while
            // Unity scales and turns 2D boxes with the transform.
            return Mathf.Abs(a.x - b.x) * 2 <= size.x + o.size.x && Mathf.Abs(a.y - b.y) * 2 <= size.y + o.size.y;
        }
    }
    public partial class Rigidbody2D : Component { }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>The layer's number; layers the project names are given the next free numbers.</summary>
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~4, AllLayers = -1;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int mask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);
        }
        internal static void Step(float dt)
        {
            foreach (ConstantForce cf in Object.FindObjectsOfType<ConstantForce>())
            {
                Rigidbody body = cf.GetComponent<Rigidbody>();
                if (cf.enabled && body != null) { body.AddForce(cf.force); body.AddRelativeForce(cf.relativeForce); body.AddTorque(cf.torque); }
            }
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Integrate(dt);
            Step2D();
            Collider[] all = Colliders(-1).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rbB = b.attachedRigidbody;
                    if (ra == null && rbB == null || ra != null && ra == rbB || !Overlap(a, b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                    bool enter = !touching.Contains(key);
                    // Collision messages go out whenever either collider has a Rigidbody,
                    // including kinematic ones against static colliders, which Unity does not
                    // report.
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (enter) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                        else { Send(a, "OnTriggerStay", b); Send(b, "OnTriggerStay", a); }
                    }
                    else
                    {
                        string m = enter ? "OnCollisionEnter" : "OnCollisionStay";
                        Vector3 rel = (ra != null ? ra.velocity : Vector3.zero) - (rbB != null ? rbB.velocity : Vector3.zero);
                        Send(a, m, Contact(a, b, -rel)); Send(b, m, Contact(b, a, rel));
                    }
                }
            foreach (var gone in touching.Where(k => !now.Contains(k)).ToArray())
            {
                Collider a = gone.Item1, b = gone.Item2;
                if (!a || !b) continue;
                if (a.isTrigger || b.isTrigger) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
                else { Send(a, "OnCollisionExit", Contact(a, b, Vector3.zero)); Send(b, "OnCollisionExit", Contact(b, a, Vector3.zero)); }
            }
            touching.Clear();
            touching.UnionWith(now);
        }
        static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching2D = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static void Step2D()
        {
            BoxCollider2D[] all = Object.FindObjectsOfType<BoxCollider2D>();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            // Only OnTriggerEnter2D goes out, to the first box's own object; unlike Unity, there
            // is no OnTriggerStay2D, OnTriggerExit2D or 2D collision message, and a Rigidbody2D on
            // a parent is not found.
            foreach (BoxCollider2D a in all)
                foreach (BoxCollider2D b in all)
                    if (a != b && (a.isTrigger || b.isTrigger) && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null) && a.Overlaps(b))
                    {
                        now.Add((a, b));
                        if (!touching2D.Contains((a, b)))
                            foreach (MonoBehaviour mb in a.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Call(mb, "OnTriggerEnter2D", b);
                    }
            touching2D.Clear();
            touching2D.UnionWith(now);
        }
        static Collision Contact(Collider self, Collider other, Vector3 rel)
        {
            Vector3 p = other.ClosestPoint(self.WorldCenter), n = (self.WorldCenter - p).normalized;
            if (n == Vector3.zero) n = Vector3.up;
            return new Collision { collider = other, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = p, normal = n, thisCollider = self, otherCollider = other } } };
        }
        static void Send(Collider c, string message, object arg)
        {
            if (!c || !c.gameObject.activeInHierarchy) return;
            // As in the engine, disabled behaviours get these messages too.
            foreach (MonoBehaviour mb in c.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Call(mb, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
                foreach (MonoBehaviour mb in rb.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Call(mb, message, arg);
        }
        static bool Overlap(Collider a, Collider b)
        {
            if (a.IsSphere) return (a.WorldCenter - b.ClosestPoint(a.WorldCenter)).sqrMagnitude <= a.Radius * a.Radius;
            if (b.IsSphere) return (b.WorldCenter - a.ClosestPoint(b.WorldCenter)).sqrMagnitude <= b.Radius * b.Radius;
            // Two boxes are tested by their world axis-aligned bounds, so rotated boxes overlap
            // more than in Unity, which tests the turned boxes.
            Bounds x = a.Box, y = b.Box;
            return x.min.x <= y.max.x && x.max.x >= y.min.x && x.min.y <= y.max.y && x.max.y >= y.min.y && x.min.z <= y.max.z && x.max.z >= y.min.z;
        }

        static bool Cast(Collider c, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            n = Vector3.zero; t = 0;
            if (c.IsSphere)
            {
                Vector3 m = o - c.WorldCenter;
                float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - c.Radius * c.Radius;
                if (cc <= 0 || b > 0) return false; // a ray starting inside a collider does not hit it
                float disc = b * b - cc;
                if (disc < 0) return false;
                t = Mathf.Max(0, -b - Mathf.Sqrt(disc));
                n = (o + d * t - c.WorldCenter).normalized;
                return true;
            }
            // Rays meet the box's world axis-aligned bounds, not the rotated box, so hits on a
            // rotated box give points and axis normals that differ from Unity's.
            Bounds box = c.Box;
            float tmin = 0, tmax = float.MaxValue; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < box.min[i] || o[i] > box.max[i]) return false; continue; }
                float t1 = (box.min[i] - o[i]) / d[i], t2 = (box.max[i] - o[i]) / d[i], s = -1;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0) return false;
            t = tmin;
            n[axis] = sign;
            return true;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance; bool found = false;
            foreach (Collider c in Colliders(layerMask))
            {
                float t; Vector3 n;
                if (Cast(c, origin, d, out t, out n) && t <= best) { best = t; found = true; hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c }; }
            }
            return found;
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
        }
        public static Collider[] OverlapSphere(Vector3 p, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).Where(c => (c.ClosestPoint(p) - p).sqrMagnitude <= radius * radius).ToArray();
        }
    }
}
