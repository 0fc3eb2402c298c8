// Stand-in for Unity's engine: plain 2D physics. Bodies move by their velocity each FixedUpdate; circles and
// boxes (axis-aligned) report overlaps as OnCollisionEnter2D/OnTriggerEnter2D, and solid colliders (no trigger,
// no body) stop bodies or push round ones out; rays and circle queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        /// <summary>
        /// Move never adds gravity, so gravityScale has no effect in this stub and bodies do not
        /// fall; in Unity it scales Physics2D.gravity, which points down by default, on each step.
        /// </summary>
        public float gravityScale = 1f;
        public float drag;
        public bool isKinematic;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            float scale = mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
            velocity += force * (scale / mass);
        }

        public void AddRelativeForce(Vector2 relativeForce) { AddRelativeForce(relativeForce, ForceMode2D.Force); }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode)
        {
            AddForce(transform.rotation * (Vector3)relativeForce, mode);
        }

        internal void Move(float dt)
        {
            if (drag > 0f) velocity *= 1f / (1f + drag * dt);
            position += velocity * dt;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        internal bool Live
        {
            get { return !destroyed && enabledField && gameObject.activeInHierarchy && !transform.root.gameObject.isPrefab; }
        }

        /// <summary>The half extents of the shape's box in world units.</summary>
        internal abstract Vector2 Extents { get; }
        internal virtual float Radius { get { return -1f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal override Vector2 Extents { get { return new Vector2(Radius, Radius); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// The extents ignore the transform's rotation, so every box stays axis-aligned in this
        /// stub, while Unity's box collider turns with its transform.
        /// </summary>
        internal override Vector2 Extents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Mathf.Abs(size.x * s.x) / 2f, Mathf.Abs(size.y * s.y) / 2f);
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int AllLayers = ~0;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { touching.Clear(); }

        static List<Collider2D> Colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToList();
        }

        /// <summary>
        /// One physics step: bodies move, then each new overlap sends its enter message to both sides, then
        /// bodies are put back out of the solid colliders they moved into.
        /// </summary>
        internal static void Simulate(float dt)
        {
            var moved = new Dictionary<Rigidbody2D, Vector2>();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                if (!body.isKinematic) { moved[body] = body.position; body.Move(dt); }
            List<Collider2D> all = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) Enter(a, b);
                }
            touching.Clear();
            touching.UnionWith(now);
            List<Collider2D> solid = all.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            ILookup<Rigidbody2D, Collider2D> own = all.Where(c => !c.isTrigger).ToLookup(c => c.attachedRigidbody);
            foreach (var move in moved) Stop(move.Key, move.Value, own[move.Key], solid);
        }

        /// <summary>
        /// Puts a body's round collider out of a solid collider along the line from the solid's nearest point,
        /// keeping the velocity along the surface, so it slides round obstacles. What still overlaps (box against
        /// box) has its move undone along x, else y, else both, stopping on that axis; a body already inside
        /// before its move is left to move out.
        /// </summary>
        static void Stop(Rigidbody2D body, Vector2 from, IEnumerable<Collider2D> own, List<Collider2D> solid)
        {
            foreach (Collider2D c in own.Where(c => c.Radius >= 0f))
                foreach (Collider2D s in solid.Where(s => Overlap(c, s)))
                {
                    Vector2 d = c.Center - Nearest(s, c.Center);
                    if (d.sqrMagnitude < 1e-12f) continue;
                    Vector2 normal = d.normalized;
                    body.position += normal * (c.Radius + Mathf.Max(s.Radius, 0f) - d.magnitude + 1e-4f);
                    body.velocity -= normal * Mathf.Min(Vector2.Dot(body.velocity, normal), 0f);
                }
            Vector2 to = body.position;
            foreach (Vector2 p in new[] { to, new Vector2(from.x, to.y), new Vector2(to.x, from.y), from })
            {
                body.position = p;
                if (own.Any(c => solid.Any(s => Overlap(c, s)))) continue;
                body.velocity = new Vector2(p.x == to.x ? body.velocity.x : 0f, p.y == to.y ? body.velocity.y : 0f);
                return;
            }
            body.position = to;
        }

        /// <summary>
        /// Only enter messages are sent in this stub; Unity also sends the Stay and Exit messages
        /// for collisions and triggers.
        /// </summary>
        static void Enter(Collider2D a, Collider2D b)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Notify(a, "OnTriggerEnter2D", b);
                Notify(b, "OnTriggerEnter2D", a);
                return;
            }
            // The single contact is the midpoint of the two centres, unlike Unity, which reports
            // points on the touching surfaces.
            Vector2 point = (a.Center + b.Center) / 2f;
            var contacts = new[] { new ContactPoint2D { point = point } };
            Notify(a, "OnCollisionEnter2D", new Collision2D { collider = b, contacts = contacts });
            Notify(b, "OnCollisionEnter2D", new Collision2D { collider = a, contacts = contacts });
        }

        static void Notify(Collider2D c, string message, object arg)
        {
            if (!c.Live) return;
            var targets = new List<MonoBehaviour>(c.GetComponents<MonoBehaviour>());
            Rigidbody2D body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) targets.AddRange(body.GetComponents<MonoBehaviour>());
            foreach (MonoBehaviour m in targets)
                if (m.enabled && !m.destroyed) PlayerLoop.Send(m, message, arg);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.Radius >= 0f || b.Radius >= 0f)
            {
                Collider2D circle = a.Radius >= 0f ? a : b, other = circle == a ? b : a;
                return Touches(other, circle.Center, circle.Radius);
            }
            Vector2 d = b.Center - a.Center, ea = a.Extents, eb = b.Extents;
            return Mathf.Abs(d.x) <= ea.x + eb.x && Mathf.Abs(d.y) <= ea.y + eb.y;
        }

        /// <summary>The nearest collider on the ray; a ray that starts inside a collider hits it at once, as in Unity.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = Entry(c, origin, dir);
                if (t < 0f || t > distance || t >= bestDistance) continue;
                bestDistance = t;
                Vector2 point = origin + dir * t;
                best = new RaycastHit2D { collider = c, point = point, distance = t };
            }
            return best;
        }

        /// <summary>Distance along the ray to where it enters the shape, or -1 if it misses.</summary>
        static float Entry(Collider2D c, Vector2 origin, Vector2 dir)
        {
            Vector2 o = origin - c.Center;
            if (c.Radius >= 0f)
            {
                float r = c.Radius, b = Vector2.Dot(o, dir), q = o.sqrMagnitude - r * r;
                if (q <= 0f) return 0f;
                float disc = b * b - q;
                if (disc < 0f || b > 0f) return -1f;
                return -b - Mathf.Sqrt(disc);
            }
            Vector2 e = c.Extents;
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float p = axis == 0 ? o.x : o.y, d = axis == 0 ? dir.x : dir.y, h = axis == 0 ? e.x : e.y;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (p < -h || p > h) return -1f;
                    continue;
                }
                float t1 = (-h - p) / d, t2 = (h - p) / d;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return OverlapCircleAll(point, radius, AllLayers);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Touches(c, point, radius)).ToArray();
        }

        static bool Touches(Collider2D c, Vector2 point, float radius)
        {
            return (point - Nearest(c, point)).magnitude <= radius + Mathf.Max(c.Radius, 0f);
        }

        /// <summary>The point of the shape's core nearest to a point: a circle's centre, or the clamped point of a box.</summary>
        static Vector2 Nearest(Collider2D c, Vector2 point)
        {
            if (c.Radius >= 0f) return c.Center;
            Vector2 e = c.Extents, d = point - c.Center;
            return c.Center + new Vector2(Mathf.Clamp(d.x, -e.x, e.x), Mathf.Clamp(d.y, -e.y, e.y));
        }
    }
}
