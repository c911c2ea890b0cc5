// Stand-in for Unity's physics (UnityEngine.PhysicsModule), plain: every collider is a world
// axis-aligned box (around the turned shape). Rays and sphere checks test them; each fixed step moves rigidbodies by gravity
// and velocity, then sends contacts and trigger overlaps to both sides.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.PlayerLoop;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    /// <summary>
    /// Carries only the other collider in this stub; Unity's Collision also gives contact points,
    /// relative velocity and the other rigidbody.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    /// <summary>
    /// Has no members in this stub, and nothing here ever sends OnControllerColliderHit; Unity's
    /// carries the hit collider, point, normal and move direction, and CharacterController.Move
    /// sends it.
    /// </summary>
    public class ControllerColliderHit { }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        internal abstract Vector3 LocalSize { get; }

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        /// <summary>
        /// Every shape here, capsules and controllers too, is tested as this world axis-aligned
        /// box, whereas Unity tests the real oriented shape; a unit box turned 45 degrees about y
        /// gets half-widths of about 0.71 on x and z instead of 0.5, so rays and contacts can hit
        /// empty corners.
        /// </summary>
        internal (Vector3 min, Vector3 max) Bounds(Vector3 offset = default)
        {
            Vector3 s = transform.lossyScale, size = LocalSize;
            var local = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            // The world box around the turned box.
            Quaternion r = transform.rotation;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var half = new Vector3(
                Mathf.Abs(ax.x) * local.x + Mathf.Abs(ay.x) * local.y + Mathf.Abs(az.x) * local.z,
                Mathf.Abs(ax.y) * local.x + Mathf.Abs(ay.y) * local.y + Mathf.Abs(az.y) * local.z,
                Mathf.Abs(ax.z) * local.x + Mathf.Abs(ay.z) * local.y + Mathf.Abs(az.z) * local.z);
            var c = transform.TransformPoint(center) + offset;
            return (c - half, c + half);
        }

        /// <summary>The Rigidbody or CharacterController that carries this collider, if any.</summary>
        internal Component Body => (Component)GetComponentInParent<Rigidbody>() ?? GetComponentInParent<CharacterController>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        public float skinWidth = 0.08f;
        public bool detectCollisions = true;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
        internal Vector3? physicsPosition;

        /// <summary>
        /// Moves from where physics last saw the object: as in Unity, a position set on the
        /// transform since the last sync (before fixed steps and before Update) is overridden.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (physicsPosition is Vector3 p) transform.position = p;
            Physics.MoveBlocked(this, motion);
            physicsPosition = transform.position;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;

        /// <summary>
        /// Force and Impulse divide by mass here, whereas Unity scales torque by the body's inertia
        /// tensor; unlike Unity, nothing in the fixed step turns the transform by angularVelocity.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);

        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            var away = transform.position - position;
            if (away.magnitude > radius) return;
            velocity += Change(away.normalized * force * (1 - away.magnitude / radius), ForceMode.Force);
        }

        Vector3 Change(Vector3 v, ForceMode mode) => mode switch
        {
            ForceMode.Force => v * Time.fixedDeltaTime / mass,
            ForceMode.Acceleration => v * Time.fixedDeltaTime,
            ForceMode.Impulse => v / mass,
            _ => v,
        };
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { ignoredLayers.Add((a, b)); ignoredLayers.Add((b, a)); }
            else { ignoredLayers.Remove((a, b)); ignoredLayers.Remove((b, a)); }
        }

        static IEnumerable<Collider> Colliders(int mask) =>
            Engine.All<Collider>().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0).ToList();

        static bool Contains((Vector3 min, Vector3 max) b, Vector3 p) =>
            p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y && p.z >= b.min.z && p.z <= b.max.z;

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b, float margin) =>
            a.min.x < b.max.x + margin && b.min.x < a.max.x + margin &&
            a.min.y < b.max.y + margin && b.min.y < a.max.y + margin &&
            a.min.z < b.max.z + margin && b.min.z < a.max.z + margin;

        /// <summary>Slab test of a ray against a box; a ray starting inside the box misses it.</summary>
        static bool Hit(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var b = c.Bounds();
            if (Contains(b, origin)) return false;
            float near = 0, far = maxDistance;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                float s = -Math.Sign(dir[i]);
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; sign = s; }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            var normal = Vector3.zero;
            if (axis >= 0) normal[axis] = sign;
            hit = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = c };
            return true;
        }

        /// <summary>
        /// The default mask of -1 takes every layer, Ignore Raycast included, whereas Unity's
        /// default mask leaves that layer out.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (Hit(c, origin, dir, maxDistance, out var h)) hits.Add(h);
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hit = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) =>
            Raycast(origin, direction, out hit, maxDistance, -1);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) =>
            Raycast(origin, direction, out hit, float.PositiveInfinity, -1);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Any(c =>
            {
                var (min, max) = c.Bounds();
                var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            });

        static bool Ignored(Collider a, Collider b) => ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

        static bool SameBody(Collider a, Collider b)
        {
            var body = a.Body;
            return body != null && body == b.Body;
        }

        static bool Solid(Collider c) => c.Live && !c.isTrigger && !(c is CharacterController cc && !cc.detectCollisions);

        /// <summary>
        /// Moves an object's own collider axis by axis, stopping where another solid collider begins.
        /// Returns the axes on which the static world blocked it.
        /// </summary>
        internal static Vector3 MoveBlocked(Collider mover, Vector3 motion)
        {
            var blocked = Vector3.zero;
            var others = Engine.All<Collider>().Where(o => o != mover && Solid(o) && !SameBody(mover, o) && !Ignored(mover, o)).ToList();
            for (int axis = 0; axis < 3; axis++)
            {
                if (motion[axis] == 0) continue;
                var step = Vector3.zero;
                step[axis] = motion[axis];
                var start = mover.Bounds();
                var moved = mover.Bounds(step);
                foreach (var o in others)
                {
                    var ob = o.Bounds();
                    if (!Overlap(moved, ob, -1e-4f) || Overlap(start, ob, -1e-4f)) continue;
                    // Stop at the face of the obstacle.
                    float limit = step[axis] > 0 ? ob.min[axis] - start.max[axis] : ob.max[axis] - start.min[axis];
                    if (Math.Abs(limit) < Math.Abs(step[axis])) step[axis] = limit;
                    // The static world stops a body's velocity; another body only stops its motion.
                    if (o.Body == null) blocked[axis] = 1;
                }
                mover.transform.position += step;
            }
            return blocked;
        }

        internal static void SyncTransforms()
        {
            foreach (var cc in Engine.All<CharacterController>()) cc.physicsPosition = cc.transform.position;
        }

        /// <summary>
        /// Bodies only integrate gravity and velocity, with no bounce or friction, and a body
        /// moving into another body stops at its face without pushing it, unlike Unity's solver.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.All<Rigidbody>().Where(r => !r.isKinematic && r.gameObject.activeInHierarchy).ToList())
            {
                if (rb.useGravity) rb.velocity += gravity * dt;
                var own = rb.GetComponent<Collider>();
                if (own == null || !Solid(own)) { rb.transform.position += rb.velocity * dt; continue; }
                // A body sunk into the static world from above is lifted onto it.
                foreach (var o in Engine.All<Collider>().Where(o => o != own && Solid(o) && o.Body == null && !Ignored(own, o)).ToList())
                {
                    var (min, max) = own.Bounds();
                    var ob = o.Bounds();
                    if (Overlap((min, max), ob, -1e-4f) && (min.y + max.y) * 0.5f > ob.max.y) rb.transform.position += new Vector3(0, ob.max.y - min.y, 0);
                }
                var blocked = MoveBlocked(own, rb.velocity * dt);
                for (int i = 0; i < 3; i++) if (blocked[i] > 0) { var v = rb.velocity; v[i] = 0; rb.velocity = v; }
            }
            Contacts();
            ParticleSystem.Step(dt);
        }

        static void Contacts()
        {
            var all = Engine.All<Collider>().Where(c => c.Live).ToList();
            var nowTouching = new HashSet<(Collider, Collider)>();
            var nowOverlapping = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (SameBody(a, b) || Ignored(a, b)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        bool carried = a.isTrigger && b.Body != null || b.isTrigger && a.Body != null;
                        if (carried && Overlap(a.Bounds(), b.Bounds(), 0)) nowOverlapping.Add((a, b));
                    }
                    else if (Solid(a) && Solid(b) && (a.GetComponentInParent<Rigidbody>() != null || b.GetComponentInParent<Rigidbody>() != null)
                        && Overlap(a.Bounds(), b.Bounds(), 0.01f))
                    {
                        nowTouching.Add((a, b));
                    }
                }
            }
            // Nothing here sends OnCollisionExit, though Unity sends it when two colliders stop
            // touching.
            foreach (var (a, b) in nowTouching)
                Both(a, b, touching.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter", true);
            foreach (var (a, b) in nowOverlapping)
                Both(a, b, overlapping.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", false);
            foreach (var (a, b) in overlapping.Except(nowOverlapping).ToList())
                if (!a.destroyed && !b.destroyed) Both(a, b, "OnTriggerExit", false);
            touching.Clear(); touching.UnionWith(nowTouching);
            overlapping.Clear(); overlapping.UnionWith(nowOverlapping);
        }

        static void Both(Collider a, Collider b, string message, bool collision)
        {
            Deliver(a, b, message, collision);
            Deliver(b, a, message, collision);
        }

        static void Deliver(Collider to, Collider other, string message, bool collision)
        {
            if (to.destroyed || other.destroyed) return;
            object arg = collision ? new Collision { collider = other } : (object)other;
            Engine.SendToAll(to.gameObject, message, arg);
            var body = to.Body;
            if (body != null && body.gameObject != to.gameObject) Engine.SendToAll(body.gameObject, message, arg);
        }
    }
}
