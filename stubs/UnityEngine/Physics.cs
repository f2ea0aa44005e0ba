// Stand-in for the Unity engine: plain 2D physics - bodies moved by their velocity, circle and box colliders, trigger messages and queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity 2D physics for unrotated circles and boxes: Physics2D.Step moves each active
    /// body by its velocity and sends trigger messages, and OverlapBox and Raycast search the
    /// enabled colliders.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class PhysicsMaterial2D : Object { }



    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public PhysicsMaterial2D sharedMaterial;
        internal Vector2 force;

        public void AddForce(Vector2 f) => AddForce(f, ForceMode2D.Force);
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            // Velocity changes by the whole force or impulse, as if every body had a mass of 1,
            // whereas Unity divides by the body's mass.
            if (mode == ForceMode2D.Impulse) velocity += f;
            else force += f;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.TransformPoint(offset);
        internal virtual Vector2 HalfSize => Vector2.zero;
        internal virtual float Radius => 0;
        internal bool Contains(Vector2 p) => Radius > 0 ? Vector2.Distance(p, Center) <= Radius
            : Math.Abs(p.x - Center.x) <= HalfSize.x && Math.Abs(p.y - Center.y) <= HalfSize.y;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfSize => new Vector2(Math.Abs(size.x * transform.lossyScale.x) / 2, Math.Abs(size.y * transform.lossyScale.y) / 2);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider ? collider.transform : null;
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(Physics2D.layerNames, layerName);
    }

    public static class Physics2D
    {
        internal static string[] layerNames = new string[32];
        static bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>The project setting "Queries Hit Triggers": whether OverlapBox and Raycast see trigger colliders.</summary>
        public static bool queriesHitTriggers = true;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        internal static void Reset()
        {
            layerNames = new string[32];
            layerNames[0] = "Default";
            ignored = new bool[32, 32];
            touching.Clear();
        }

        static List<Collider2D> Live() => Engine.ActiveComponents(typeof(Collider2D)).Cast<Collider2D>().Where(c => c.enabled).ToList();

        /// <summary>The colliders that OverlapBox and Raycast see.</summary>
        static IEnumerable<Collider2D> Queried() => Live().Where(c => queriesHitTriggers || !c.isTrigger);

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.Radius > 0 && b.Radius > 0) return Vector2.Distance(a.Center, b.Center) <= a.Radius + b.Radius;
            if (a.Radius > 0 || b.Radius > 0)
            {
                Collider2D circle = a.Radius > 0 ? a : b, box = a.Radius > 0 ? b : a;
                return CircleBox(circle.Center, circle.Radius, box.Center, box.HalfSize);
            }
            return BoxOverlap(a.Center, a.HalfSize, b.Center, b.HalfSize);
        }

        static bool CircleBox(Vector2 c, float radius, Vector2 bc, Vector2 h)
        {
            var nearest = new Vector2(Mathf.Clamp(c.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(c.y, bc.y - h.y, bc.y + h.y));
            return Vector2.Distance(nearest, c) <= radius;
        }

        static bool BoxOverlap(Vector2 c1, Vector2 h1, Vector2 c2, Vector2 h2) =>
            Math.Abs(c1.x - c2.x) <= h1.x + h2.x && Math.Abs(c1.y - c2.y) <= h1.y + h2.y;

        /// <summary>Moves the bodies, then sends OnTriggerEnter2D / OnTriggerStay2D to both sides of each overlap.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>()).Where(r => r != null).ToList())
            {
                if (rb.bodyType == RigidbodyType2D.Static) { rb.velocity = Vector2.zero; continue; }
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity += rb.force * dt;   // a mass of 1, Unity's default
                rb.force = Vector2.zero;
                rb.velocity *= 1f / (1f + rb.drag * dt);
                if (rb.velocity.sqrMagnitude > 0) rb.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.bodyType == RigidbodyType2D.Dynamic && Blocked(rb))
                {
                    rb.transform.position -= (Vector3)(rb.velocity * dt);
                    rb.velocity = Vector2.zero;
                }
            }

            List<Collider2D> cols = Live();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var bodies = cols.ToDictionary(c => c, c => c.attachedRigidbody);
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = bodies[a], rb = bodies[b];
                    // Only pairs that include a trigger are tracked, so two solid bodies pass
                    // through each other here, while Unity makes dynamic bodies collide.
                    if (ra == rb || (!a.isTrigger && !b.isTrigger) || ignored[a.gameObject.layer, b.gameObject.layer] || !Overlap(a, b)) continue;
                    now.Add((a, b));
                }
            foreach (var (a, b) in now)
            {
                if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || !a.enabled || !b.enabled) continue;
                string msg = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Notify(a, b, msg);
                Notify(b, a, msg);
            }
            // Pairs that stopped overlapping are dropped without a message, whereas Unity sends
            // OnTriggerExit2D for them.
            touching = now;
        }

        /// <summary>A dynamic body may not move into a solid collider that has no body of its own (a wall).</summary>
        static bool Blocked(Rigidbody2D rb)
        {
            List<Collider2D> own = rb.GetComponentsInChildren<Collider2D>().Where(c => !c.isTrigger && c.enabled).ToList();
            return own.Count > 0 && Live().Any(w => !w.isTrigger && w.attachedRigidbody == null
                && own.Any(c => !ignored[c.gameObject.layer, w.gameObject.layer] && Overlap(c, w)));
        }

        static void Notify(Collider2D self, Collider2D other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject g in targets)
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && mb.awoken) Engine.Send(mb, message, other);
        }

        /// <summary>
        /// The angle is ignored and no layer mask is taken, so the box stays axis-aligned, whereas
        /// Unity rotates it by the angle.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle) =>
            Queried().FirstOrDefault(c => c.Radius > 0
                ? CircleBox(c.Center, c.Radius, point, size / 2)
                : BoxOverlap(point, size / 2, c.Center, c.HalfSize));

        /// <summary>Walks the ray in small steps and returns the first collider on a layer of the mask.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<Collider2D> cols = Queried().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
            Vector2 dir = direction.normalized;
            // Samples points 0.05 units apart, so the hit distance is a multiple of the step and
            // thin colliders can be missed, whereas Unity's cast is exact.
            for (float t = 0; t <= distance; t += 0.05f)
            {
                Vector2 p = origin + dir * t;
                Collider2D hit = cols.FirstOrDefault(c => c.Contains(p));
                if (hit != null) return new RaycastHit2D { collider = hit, point = p, distance = t };
            }
            return default;
        }
    }
}
