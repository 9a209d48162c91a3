// Stand-in for Unity's physics, plain: bodies move by their velocity on each fixed step, with no
// gravity and no contact solving. Contacts and triggers are delivered by the host with SendMessage,
// in the Collision, Collision2D and ControllerColliderHit it builds. Queries test the scene's colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Physics2D.Step moves each live non-kinematic body by its velocity times the step, skipping
    /// frozen 2D axes, and the 2D queries test each live collider on the layer mask for overlap or
    /// for the distance at which a ray enters it.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode2D { Discrete, Continuous }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;
        public RigidbodyConstraints2D constraints;
        public CollisionDetectionMode2D collisionDetectionMode;

        /// <summary>An impulse changes velocity by force / mass; a force does so over one fixed step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // Velocity changes at once here, while Unity applies added forces during the next
            // physics step, so a read before that step still sees the old velocity.
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
        }

        /// <summary>Bodies never sleep here, so there is nothing to wake.</summary>
        public void WakeUp() { }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool isKinematic;
        public CollisionDetectionMode collisionDetectionMode;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += (mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? force : force / mass)
                        * (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? 1 : Time.fixedDeltaTime);

        /// <summary>
        /// The position is ignored, so no torque results, unlike Unity, which also turns the body
        /// when the force acts off its center of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
    }

    public class Collider : Component
    {
        public bool isTrigger;
        /// <summary>
        /// Looks only on this object, while Unity also finds a Rigidbody on a parent.
        /// </summary>
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    /// <summary>Stands on a floor at y = 0: the controller's bottom is its position less half its height.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position, end = start + motion;
            CollisionFlags flags = CollisionFlags.None;
            if (end.y - height / 2 <= 0)
            {
                end.y = height / 2;
                flags = CollisionFlags.Below;
            }
            transform.position = end;
            isGrounded = flags == CollisionFlags.Below;
            velocity = Time.deltaTime > 0 ? (end - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }
    }

    public struct RaycastHit
    {
        public Vector3 normal;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>Casts against the floor at y = 0.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir.y >= 0) return false;
            float distance = (origin.y - radius) / -dir.y;
            if (distance < 0 || distance > maxDistance) return false;
            hitInfo = new RaycastHit { normal = Vector3.up };
            return true;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public class Collision { }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();

        /// <summary>
        /// Rotation is ignored, so boxes stay axis-aligned, unlike Unity, which turns 2D colliders
        /// with their transform.
        /// </summary>
        internal Vector2 Center => (Vector2)transform.position + Vector2Scale(offset, transform.lossyScale);
        internal static Vector2 Vector2Scale(Vector2 a, Vector3 s) => new Vector2(a.x * Math.Abs(s.x), a.y * Math.Abs(s.y));
        internal abstract bool Overlaps(Vector2 point, float radius);
        internal abstract float Raycast(Vector2 origin, Vector2 dir);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        Vector2 Half => Vector2Scale(size, transform.lossyScale) * 0.5f;

        internal override bool Overlaps(Vector2 point, float radius)
        {
            Vector2 c = Center, h = Half;
            float dx = Math.Max(Math.Abs(point.x - c.x) - h.x, 0), dy = Math.Max(Math.Abs(point.y - c.y) - h.y, 0);
            return dx * dx + dy * dy <= radius * radius;
        }

        internal override float Raycast(Vector2 origin, Vector2 dir)
        {
            Vector2 min = Center - Half, max = Center + Half;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis]) return -1;
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                if (t1 > t2) (t1, t2) = (t2, t1);
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
            }
            if (near > far || far < 0) return -1;
            return Math.Max(near, 0);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        float WorldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));

        internal override bool Overlaps(Vector2 point, float r) => Vector2.Distance(point, Center) <= WorldRadius + r;

        internal override float Raycast(Vector2 origin, Vector2 dir)
        {
            Vector2 m = origin - Center;
            float rr = WorldRadius * WorldRadius, b = Vector2.Dot(m, dir), c = m.sqrMagnitude - rr;
            if (c <= 0) return 0;
            float disc = b * b - c;
            if (b > 0 || disc < 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
        public Collider2D otherCollider;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var pair = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignored.Add(pair);
            else ignored.Remove(pair);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            foreach (Collider2D c in Host.Live<Collider2D>())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(point, radius)) return c;
            return null;
        }

        /// <summary>Every collider on the mask along the ray, nearest first; one holding the origin is hit at 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Host.Live<Collider2D>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Raycast(origin, dir);
                if (t >= 0 && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Host.Live<Rigidbody2D>())
            {
                if (body.isKinematic) continue;
                Vector3 p = body.transform.position;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) == 0) p.x += body.velocity.x * dt;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) == 0) p.y += body.velocity.y * dt;
                body.transform.position = p;
            }
            foreach (Rigidbody body in Host.Live<Rigidbody>())
                if (!body.isKinematic) body.transform.position += body.velocity * dt;
        }
    }
}
