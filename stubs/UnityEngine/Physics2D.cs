// Stand-in for Unity's 2D physics: bodies, axis-aligned box colliders, trigger and collision
// messages and hinge joints. It is a plain stand-in, not Box2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        RigidbodyType2D type;
        Vector2 v;

        public float gravityScale = 1;
        public float drag;
        public float mass = 1;
        public float angularDrag;

        /// <summary>A static body has no velocity.</summary>
        public Vector2 velocity
        {
            get => v;
            set => v = type == RigidbodyType2D.Static ? Vector2.zero : value;
        }

        public RigidbodyType2D bodyType
        {
            get => type;
            set
            {
                type = value;
                velocity = v;
            }
        }

        public void AddForce(Vector2 force) => velocity += force / mass * Time.fixedDeltaTime;

        /// <summary>No rotation: the same as AddForce.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position) => AddForce(force);

        internal Vector2 Position => transform.position;

        internal void Move(Vector2 delta) => transform.position += (Vector3)delta;
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;

        public PhysicsMaterial2D(string name)
        {
            this.name = name;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        /// <summary>The body on this object or its nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal Vector2 Centre => transform.TransformPoint(offset);
        internal virtual Vector2 Half => Vector2.zero;
    }

    /// <summary>Axis-aligned: the transform's rotation is ignored.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Half
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)) / 2;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    /// <summary>Keeps the two bodies at the offset they had when the joint was first stepped; no swinging.</summary>
    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 anchor;
        public bool autoConfigureConnectedAnchor = true;
        public bool enableCollision;

        internal bool linked;
        internal Vector2 gap;

        internal Rigidbody2D Body => GetComponent<Rigidbody2D>();

        /// <summary>The dynamic side follows the other one.</summary>
        internal void Hold()
        {
            Rigidbody2D body = Body, other = connectedBody;
            if (body.bodyType == RigidbodyType2D.Dynamic)
            {
                body.Move(other.Position + gap - body.Position);
                body.velocity = other.velocity;
            }
            else if (other.bodyType == RigidbodyType2D.Dynamic)
            {
                other.Move(body.Position - gap - other.Position);
                other.velocity = body.velocity;
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        // Solid boxes this close count as touching, so resting contact lasts from step to step.
        const float Touch = 0.01f;

        // The pairs touching after the last step, in creation order, and whether each is a trigger pair.
        static Dictionary<(Collider2D, Collider2D), bool> pairs = new Dictionary<(Collider2D, Collider2D), bool>();

#pragma warning disable CA2255 // The stubs hook themselves into the engine when loaded.
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            Engine.PhysicsStep += Step;
            Engine.SceneCleared += () => pairs.Clear();
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var joints = Engine.All<HingeJoint2D>().Where(j => j.Body != null && j.connectedBody != null).ToList();
            foreach (var j in joints.Where(j => !j.linked))
            {
                j.linked = true;
                j.gap = j.Body.Position - j.connectedBody.Position;
            }
            foreach (var body in Engine.All<Rigidbody2D>())
            {
                if (body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.velocity = (body.velocity + gravity * body.gravityScale * dt) * (1 - body.drag * dt);
                }
                body.Move(body.velocity * dt);
            }
            joints.ForEach(j => j.Hold());
            Collide(joints);
        }

        // 2 for a dynamic body, 1 for a kinematic one, 0 for a static one or none.
        static int Rank(Rigidbody2D body) => body == null ? 0 : 2 - (int)body.bodyType;

        // Overlap of the two boxes along x and y; negative is a gap.
        static Vector2 Overlap(Collider2D a, Collider2D b)
        {
            Vector2 d = a.Centre - b.Centre, h = a.Half + b.Half;
            return new Vector2(h.x - Mathf.Abs(d.x), h.y - Mathf.Abs(d.y));
        }

        static bool Touching(Vector2 o, bool trigger) =>
            trigger ? o.x > 0 && o.y > 0 : o.x > -Touch && o.y > -Touch;

        // Along the axis of least overlap, pointing from b toward a.
        static Vector2 Normal(Collider2D a, Collider2D b, Vector2 o)
        {
            var d = a.Centre - b.Centre;
            return o.x < o.y ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
        }

        static void Collide(List<HingeJoint2D> joints)
        {
            var all = Engine.All<Collider2D>().ToList();
            var apart = new HashSet<(Rigidbody2D, Rigidbody2D)>();
            foreach (var j in joints.Where(j => !j.enableCollision))
            {
                apart.Add((j.Body, j.connectedBody));
                apart.Add((j.connectedBody, j.Body));
            }
            var found = new List<(Collider2D a, Collider2D b, bool trigger)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int k = i + 1; k < all.Count; k++)
                {
                    Collider2D a = all[i], b = all[k];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    int rank = System.Math.Max(Rank(ra), Rank(rb));
                    if (rank == 0 || !trigger && rank < 2 || ra != null && ra == rb || apart.Contains((ra, rb)))
                    {
                        continue;
                    }
                    if (Touching(Overlap(a, b), trigger))
                    {
                        found.Add((a, b, trigger));
                    }
                }
            }
            // Deepest overlaps first, so a body resting across two floor boxes is lifted by the one
            // it lies on rather than pushed sideways by the edge of the next.
            foreach (var p in found.Where(p => !p.trigger).OrderByDescending(p => Overlap(p.a, p.b).x * Overlap(p.a, p.b).y))
            {
                Push(p.a, p.b);
            }
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            foreach (var (a, b, trigger) in found)
            {
                if (!Touching(Overlap(a, b), trigger))
                {
                    continue;
                }
                string stage = pairs.TryGetValue((a, b), out bool was) && was == trigger ? "Stay" : "Enter";
                now[(a, b)] = trigger;
                Tell(a, b, trigger, stage);
                Tell(b, a, trigger, stage);
            }
            foreach (var pair in pairs)
            {
                if (!now.TryGetValue(pair.Key, out bool t) || t != pair.Value)
                {
                    Tell(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
                    Tell(pair.Key.Item2, pair.Key.Item1, pair.Value, "Exit");
                }
            }
            pairs = now;
        }

        // Pushes the dynamic side(s) out along the shallower axis and removes the speed into each other.
        static void Push(Collider2D a, Collider2D b)
        {
            var o = Overlap(a, b);
            if (o.x <= 0 || o.y <= 0)
            {
                return;
            }
            var n = Normal(a, b, o);
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            bool da = Rank(ra) == 2, db = Rank(rb) == 2;
            float share = da && db ? 0.5f : 1;
            var va = ra != null ? ra.velocity : Vector2.zero;
            var vb = rb != null ? rb.velocity : Vector2.zero;
            float closing = Mathf.Min(0, Vector2.Dot(va - vb, n)) * share;
            if (da)
            {
                ra.Move(n * Mathf.Min(o.x, o.y) * share);
                ra.velocity -= n * closing;
            }
            if (db)
            {
                rb.Move(-n * Mathf.Min(o.x, o.y) * share);
                rb.velocity += n * closing;
            }
        }

        // Sends the message to the collider's object and to its body's object when that differs.
        static void Tell(Collider2D to, Collider2D other, bool trigger, string stage)
        {
            object arg = other;
            if (!trigger)
            {
                var contacts = stage == "Exit" ? new ContactPoint2D[0] : new[] { Contact(to, other) };
                arg = new Collision2D { collider = other, rigidbody = other.attachedRigidbody, contacts = contacts };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + stage + "2D";
            Engine.Send(to.gameObject, message, arg);
            var body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
            {
                Engine.Send(body.gameObject, message, arg);
            }
        }

        // On the other box's face toward the receiver, at the middle of the overlap along that face.
        static ContactPoint2D Contact(Collider2D to, Collider2D other)
        {
            Vector2 c = to.Centre, h = to.Half, oc = other.Centre, oh = other.Half;
            var n = Normal(to, other, Overlap(to, other));
            var p = new Vector2(
                (Mathf.Max(c.x - h.x, oc.x - oh.x) + Mathf.Min(c.x + h.x, oc.x + oh.x)) / 2,
                (Mathf.Max(c.y - h.y, oc.y - oh.y) + Mathf.Min(c.y + h.y, oc.y + oh.y)) / 2);
            if (n.x != 0)
            {
                p.x = oc.x + n.x * oh.x;
            }
            else
            {
                p.y = oc.y + n.y * oh.y;
            }
            return new ContactPoint2D { point = p, normal = n };
        }
    }
}
