// Stand-in for Unity 3's physics (not the real engine): each collider is taken as its world bounds
// (an axis-aligned box around its sphere, capsule or box); queries answer from those bounds; each
// fixed step moves non-kinematic rigidbodies by their velocity and sends the trigger messages.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Only Force and Impulse are defined; Unity's ForceMode also has Acceleration and
    /// VelocityChange.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1 }

    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        public float staticFriction { get; set; }
        public float dynamicFriction { get; set; }
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max;
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y),
                Mathf.Clamp(position.z, min.z, max.z));
        }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb) return rb;
                }
                return null;
            }
        }

        internal Vector3 AbsScale()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; } = Vector3.zero;

        internal override Bounds WorldBounds()
        {
            Vector3 s = AbsScale();
            float r = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
            return new Bounds(transform.TransformPoint(center), 2 * r * Vector3.one);
        }
    }

    // The capsule's axis is its local Y (Unity's default direction).
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public Vector3 center { get; set; } = Vector3.zero;

        internal override Bounds WorldBounds()
        {
            Vector3 s = AbsScale();
            float r = radius * Mathf.Max(s.x, s.z);
            float half = Mathf.Max(0.5f * height * s.y, r) - r;
            Vector3 axis = transform.rotation * Vector3.up * half;
            Vector3 extents = new Vector3(Mathf.Abs(axis.x) + r, Mathf.Abs(axis.y) + r, Mathf.Abs(axis.z) + r);
            return new Bounds(transform.TransformPoint(center), 2 * extents);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; } = Vector3.zero;

        internal override Bounds WorldBounds()
        {
            Vector3 half = 0.5f * Vector3.Scale(size, AbsScale());
            Quaternion q = transform.rotation;
            Vector3 extents = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Vector3.zero;
                axis[i] = half[i];
                axis = q * axis;
                extents += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
            }
            return new Bounds(transform.TransformPoint(center), 2 * extents);
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }
        /// <summary>
        /// Internal in this stub, whereas Unity's Rigidbody.useGravity is public.
        /// </summary>
        internal bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; } = Vector3.zero;
        public Vector3 angularVelocity { get; set; } = Vector3.zero;

        // Inertia is taken as the mass (no inertia tensor).
        internal void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += (mode == ForceMode.Force ? Time.fixedDeltaTime : 1) / mass * force;
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += (mode == ForceMode.Force ? Time.fixedDeltaTime : 1) / mass * torque;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }

        // The push points away from `position` moved down by upwardsModifier and fades to nothing at
        // `radius` (radius 0: full force at any distance).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier, ForceMode mode)
        {
            Vector3 offset = transform.position - explosionPosition;
            float distance = offset.magnitude;
            if (explosionRadius > 0 && distance > explosionRadius) return;
            float scale = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            Vector3 dir = (offset + upwardsModifier * Vector3.up).normalized;
            AddForce(explosionForce * scale * dir, mode);
        }

        internal void Integrate(float dt)
        {
            ConstantForce cf = gameObject.GetComponent<ConstantForce>();
            if (cf && cf.enabled)
            {
                // This ConstantForce has only force and relativeTorque; Unity's also has
                // relativeForce and torque, which are not applied here.
                AddForce(cf.force, ForceMode.Force);
                AddRelativeTorque(cf.relativeTorque, ForceMode.Force);
            }
            if (useGravity) velocity += dt * Physics.gravity;
            transform.position += dt * velocity;
            // Angular speed is not capped here, while Unity clamps it to maxAngularVelocity (7 by
            // default).
            float w = angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; } = Vector3.zero;
        public Vector3 relativeTorque { get; set; } = Vector3.zero;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b)
            {
                return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            }

            public int GetHashCode((Collider, Collider) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
            }
        }

        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>(new PairComparer());

        /// <summary>
        /// A fixed value with no setter, unlike Unity, where Physics.gravity can be assigned; both
        /// start at (0, -9.81, 0).
        /// </summary>
        public static Vector3 gravity { get { return new Vector3(0, -9.81f, 0); } }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go && go.active && (layerMask & (1 << go.layer)) != 0)
                    foreach (Component c in go.components.ToArray())
                        if (c is Collider && c) yield return (Collider)c;
        }

        // Distance along the ray to where it enters the box, with the face's normal; a ray starting
        // inside the box does not hit it (as in PhysX).
        static bool Enter(Bounds b, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 min = b.min, max = b.max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    normal = Vector3.zero;
                    normal[i] = dir[i] > 0 ? -1 : 1;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }

        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            if (direction.sqrMagnitude == 0) yield break;
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
                if (Enter(c.bounds, origin, dir, out float d, out Vector3 n) && d <= maxDistance)
                    yield return new RaycastHit { point = origin + d * dir, normal = n, distance = d, collider = c };
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = Hits(ray.origin, ray.direction, distance, layerMask).OrderBy(h => h.distance).ToArray();
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            return Hits(origin, direction, distance, layerMask).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end)
        {
            return Hits(start, end - start, (end - start).magnitude, DefaultRaycastLayers).Any();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        // The distance from a box to a point moving along the segment is convex, so a ternary search
        // finds its minimum.
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
        {
            foreach (Collider c in Colliders(layerMask))
            {
                float lo = 0, hi = 1;
                for (int i = 0; i < 60; i++)
                {
                    float a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3;
                    if (SqrDistance(c, Vector3.Lerp(start, end, a)) <= SqrDistance(c, Vector3.Lerp(start, end, b))) hi = b;
                    else lo = a;
                }
                if (SqrDistance(c, Vector3.Lerp(start, end, lo)) <= radius * radius) return true;
            }
            return false;
        }

        static float SqrDistance(Collider c, Vector3 p) { return (c.ClosestPointOnBounds(p) - p).sqrMagnitude; }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        // One fixed step: rigidbodies move, then trigger overlaps are compared with the last step's.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Rigidbody rb = go.active ? go.GetComponent<Rigidbody>() : null;
                if (rb && !rb.isKinematic) rb.Integrate(dt);
            }

            Collider[] all = Colliders(~0).ToArray();
            Bounds[] bounds = all.Select(c => c.bounds).ToArray();
            Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(new PairComparer());
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    // Pairs with no trigger are skipped entirely: solid colliders pass through
                    // each other and no OnCollision messages are sent, unlike Unity, which
                    // resolves contacts and reports collisions.
                    if (!all[i].isTrigger && !all[j].isTrigger) continue;
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
                    if (!Overlap(bounds[i], bounds[j])) continue;
                    now.Add(overlaps.Contains((all[j], all[i])) ? (all[j], all[i]) : (all[i], all[j]));
                }

            HashSet<(Collider, Collider)> before = overlaps;
            overlaps = now;
            foreach ((Collider a, Collider b) in now) Send(before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", a, b);
            // No exit for a collider that was destroyed or deactivated (as Unity 3).
            foreach ((Collider a, Collider b) in before)
                if (!now.Contains((a, b)) && a && b && a.gameObject.active && b.gameObject.active) Send("OnTriggerExit", a, b);
        }

        // To each collider's object, and to its rigidbody's object when that is another one.
        static void Send(string message, Collider a, Collider b)
        {
            SendTo(message, a, b);
            SendTo(message, b, a);
        }

        static void SendTo(string message, Collider self, Collider other)
        {
            if (!self || !other) return;
            self.gameObject.Message(message, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb && rb.gameObject != self.gameObject) rb.gameObject.Message(message, other);
        }

        internal static void Reset() { overlaps.Clear(); }
    }
}
