// Stand-in for the Unity engine's 2D physics, seen from above with no gravity: bodies move by their
// velocity each fixed step and triggers report when two colliders start to overlap. No collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyConstraints2D { None = 0, FreezeRotation = 4 }

    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public class Rigidbody2D : Component
    {
        Vector2? moveTarget;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        /// <summary>
        /// Gravity is never applied in Step, so a nonzero scale does not make bodies fall as in
        /// Unity.
        /// </summary>
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public void MovePosition(Vector2 position) => moveTarget = position;

        // Masa 1: un impulso cambia la velocidad de golpe; una fuerza, durante un paso
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
            => velocity += force * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

        /// <summary>
        /// Only position changes: angularVelocity and constraints are stored but never used, so a
        /// body never turns the way it does in Unity.
        /// </summary>
        internal void Step(float dt)
        {
            Vector3 position = transform.position;
            Vector2 target = moveTarget ?? (Vector2)position + velocity * dt;
            moveTarget = null;
            transform.position = new Vector3(target.x, target.y, position.z);
            velocity *= Mathf.Clamp01(1f - drag * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal Vector2 Center => (Vector2)transform.position + offset;

        internal abstract bool Overlaps(Vector2 center, float radius);
        internal abstract bool Overlaps(Collider2D other);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Overlaps(Vector2 center, float r) => Vector2.Distance(Center, center) < radius + r;

        internal override bool Overlaps(Collider2D other) => other.Overlaps(Center, radius);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Overlaps(Vector2 center, float r)
        {
            Vector2 c = Center;
            var closest = new Vector2(Mathf.Clamp(center.x, c.x - size.x / 2, c.x + size.x / 2),
                                      Mathf.Clamp(center.y, c.y - size.y / 2, c.y + size.y / 2));
            return Vector2.Distance(closest, center) < r;
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D circle) return Overlaps(circle.Center, circle.radius);
            var box = (BoxCollider2D)other;
            Vector2 d = Center - box.Center;
            return Mathf.Abs(d.x) < (size.x + box.size.x) / 2 && Mathf.Abs(d.y) < (size.y + box.size.y) / 2;
        }
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> touching = new HashSet<(int, int)>();

        internal static void Clear() => touching.Clear();

        static List<Collider2D> Colliders() => Engine.ActiveObjects()
            .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && c).ToList();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
            => Colliders().Where(c => c.Overlaps(point, radius)).ToArray();

        // Un paso fijo: mueve los cuerpos y avisa con OnTriggerEnter2D a los dos objetos de cada
        // pareja que empieza a solaparse (uno de los dos es trigger y uno tiene Rigidbody2D).
        internal static void Step(float dt)
        {
            foreach (GameObject g in Engine.ActiveObjects())
                foreach (Rigidbody2D body in g.components.OfType<Rigidbody2D>().ToList()) body.Step(dt);

            List<Collider2D> colliders = Colliders();
            var now = new HashSet<(int, int)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                    if (!a.Overlaps(b)) continue;
                    var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add((a, b));
                }
            }
            // Pairs that stop overlapping are just dropped, and pairs that keep overlapping send
            // nothing more, whereas Unity also sends OnTriggerStay2D and OnTriggerExit2D.
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                Engine.SendTrigger(a.gameObject, b);
                Engine.SendTrigger(b.gameObject, a);
            }
        }
    }
}
