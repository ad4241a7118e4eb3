// Stand-in for the Unity engine (not Unity): plain 2D physics. Bodies move by their velocity;
// circles and axis-aligned boxes that start to overlap send trigger or collision messages, and
// solid contacts bounce elastically (equal masses; a collider with no body stays put).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>
        /// The collider sits at its object's position, unturned and unscaled; Unity also applies
        /// the transform's rotation and scale.
        /// </summary>
        internal Vector2 center => transform.position;
        internal abstract Vector2 extents { get; }
        internal Rigidbody2D body => GetComponent<Rigidbody2D>();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 extents => new Vector2(radius, radius);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 extents => size / 2;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        internal static void Step(float dt)
        {
            // No gravity or drag acts here; by default a Unity body falls under gravity with
            // gravityScale 1.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                body.transform.position += (Vector3)(body.velocity * dt);

            var colliders = Colliders();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.body == null && b.body == null || !Contact(a, b, out var normal, out var depth))
                        continue;
                    touching.Add((a, b));
                    // Only the first step of a contact sends a message; Unity also sends Stay and
                    // Exit messages.
                    if (_touching.Contains((a, b)))
                        continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendAll(a, "OnTriggerEnter2D", b);
                        SendAll(b, "OnTriggerEnter2D", a);
                        continue;
                    }
                    Bounce(a.body, b.body, normal, depth);
                    SendAll(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                    SendAll(b, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            _touching = touching;
        }

        static void SendAll(Collider2D to, string message, object argument)
        {
            // Only live behaviours get the message; Unity sends collision and trigger messages to
            // disabled behaviours as well.
            foreach (var b in to.GetComponents<MonoBehaviour>().Where(b => b.live))
                Engine.Send(b, message, argument);
        }

        // Elastic impulse along the normal (from a to b), and the overlap pushed apart.
        static void Bounce(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
        {
            // The bounce is always fully elastic with equal weights; Unity's default has no
            // bounciness and weighs bodies by their mass.
            float inverseA = a == null ? 0 : 1, inverseB = b == null ? 0 : 1, sum = inverseA + inverseB;
            Vector2 va = a == null ? Vector2.zero : a.velocity, vb = b == null ? Vector2.zero : b.velocity;
            float closing = Vector2.Dot(va - vb, normal);
            if (closing > 0)
            {
                if (a != null) a.velocity = va - normal * (2 * closing * inverseA / sum);
                if (b != null) b.velocity = vb + normal * (2 * closing * inverseB / sum);
            }
            if (a != null) a.transform.position -= (Vector3)(normal * (depth * inverseA / sum));
            if (b != null) b.transform.position += (Vector3)(normal * (depth * inverseB / sum));
        }

        // Overlap of a and b: the normal points from a toward b, depth > 0 when they overlap.
        static bool Contact(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            Vector2 d = b.center - a.center;
            var circleA = a as CircleCollider2D;
            var circleB = b as CircleCollider2D;
            if (circleA != null && circleB != null)
            {
                normal = d.magnitude > 0 ? d.normalized : new Vector2(0, 1);
                depth = circleA.radius + circleB.radius - d.magnitude;
                return depth > 0;
            }
            if (circleA != null || circleB != null)
            {
                var circle = circleA ?? circleB;
                var box = circleA != null ? b : a;
                Vector2 outside = circle.center - Nearest(box, circle.center);
                if (outside.magnitude > 0)
                {
                    normal = outside.normalized * (circleA != null ? -1 : 1);
                    depth = circle.radius - outside.magnitude;
                    return depth > 0;
                }
            }
            // Two boxes, or a circle's centre inside a box: along the axis of least overlap.
            Vector2 ea = a.extents, eb = b.extents;
            float overlapX = ea.x + eb.x - Mathf.Abs(d.x), overlapY = ea.y + eb.y - Mathf.Abs(d.y);
            depth = Mathf.Min(overlapX, overlapY);
            normal = overlapX < overlapY ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
            return depth > 0;
        }

        static Vector2 Nearest(Collider2D box, Vector2 p)
        {
            Vector2 c = box.center, e = box.extents;
            return new Vector2(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y));
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            CircleCast(origin, 0, direction, distance, layerMask);

        // Sweeps a circle along direction and returns the first enabled collider on the mask's layers.
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { distance = distance };
            direction = direction.normalized;
            foreach (var c in Colliders().Where(c => (1 << c.gameObject.layer & layerMask) != 0))
            {
                float? t = c is CircleCollider2D circle ? Sweep(origin - c.center, direction, circle.radius + radius) : SweepBox(c, origin, direction, radius);
                if (t == null || t > hit.distance)
                    continue;
                Vector2 at = origin + direction * t.Value;
                Vector2 normal = c is CircleCollider2D ? (at - c.center).normalized : BoxNormal(c, at);
                hit = new RaycastHit2D { collider = c, distance = t.Value, normal = normal, point = at - normal * radius };
            }
            return hit;
        }

        // Distance along the ray (from offset to a circle at the origin) to the circle; 0 when inside.
        static float? Sweep(Vector2 offset, Vector2 direction, float radius)
        {
            float b = Vector2.Dot(offset, direction), c = Vector2.Dot(offset, offset) - radius * radius;
            if (c <= 0)
                return 0;
            float disc = b * b - c;
            if (disc < 0 || b > 0)
                return null;
            return -b - Mathf.Sqrt(disc);
        }

        // The box grown by the radius (slabs); in a corner region the swept circle meets the corner.
        static float? SweepBox(Collider2D box, Vector2 origin, Vector2 direction, float radius)
        {
            Vector2 c = box.center, e = box.extents;
            float enter = 0, exit = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x - c.x : origin.y - c.y, d = axis == 0 ? direction.x : direction.y;
                float half = (axis == 0 ? e.x : e.y) + radius;
                if (Mathf.Abs(d) < 1e-6f)
                {
                    if (Mathf.Abs(o) > half) return null;
                    continue;
                }
                float t1 = (-half - o) / d, t2 = (half - o) / d;
                enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            if (enter > exit)
                return null;
            Vector2 at = origin + direction * enter;
            Vector2 corner = Nearest(box, at);
            bool inCorner = Mathf.Abs(at.x - c.x) > e.x && Mathf.Abs(at.y - c.y) > e.y;
            return inCorner ? Sweep(origin - corner, direction, radius) : enter;
        }

        static Vector2 BoxNormal(Collider2D box, Vector2 at)
        {
            Vector2 outside = at - Nearest(box, at), q = at - box.center, e = box.extents;
            if (outside.magnitude > 1e-4f)
                return outside.normalized;
            return Mathf.Abs(q.x) / e.x > Mathf.Abs(q.y) / e.y ? new Vector2(Mathf.Sign(q.x), 0) : new Vector2(0, Mathf.Sign(q.y));
        }
    }
}
