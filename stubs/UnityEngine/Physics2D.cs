// Stand-in for Unity's 2D physics, which is not rebuilt: a Rigidbody2D moves its object by its
// velocity each frame, and overlapping enabled colliders (one of them with a body) get the
// collision messages with a contact point. Nothing more.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        /// <summary>
        /// Neither gravityScale nor isKinematic is ever read here, so no gravity pulls the body,
        /// whereas Unity applies gravity to dynamic bodies, scaled by this value.
        /// </summary>
        public float gravityScale { get; set; } = 1f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>
        /// Center adds offset to position without applying the transform's scale or rotation, and
        /// box and circle sizes are used unscaled, whereas Unity scales and rotates colliders with
        /// their transform.
        /// </summary>
        internal Vector2 Center { get { return (Vector2)transform.position + offset; } }
        /// <summary>
        /// Only the collider's own object is searched here, whereas Unity also finds a body on a
        /// parent object.
        /// </summary>
        public Rigidbody2D attachedRigidbody { get { return gameObject.components.OfType<Rigidbody2D>().FirstOrDefault(); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                if (body.velocity != Vector2.zero)
                    body.transform.position += (Vector3)(body.velocity * dt);

            // Trigger colliders are left out here, so no OnTrigger*2D message is ever sent, unlike
            // Unity.
            var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && !c.isTrigger).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var a = colliders[i]; var b = colliders[j];
                    if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null)) continue;
                    Vector2 point;
                    if (Overlap(a, b, out point)) now.Add((a, b));
                }
            foreach (var pair in now)
                Deliver(pair, touching.Contains(pair) ? "OnCollisionStay2D" : "OnCollisionEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
                if (pair.Item1 && pair.Item2) Deliver(pair, "OnCollisionExit2D");
            touching = now;
        }

        static void Deliver((Collider2D, Collider2D) pair, string message)
        {
            var (a, b) = pair;
            Vector2 point;
            Overlap(a, b, out point);
            Host.Send(a.gameObject, message, Contact(a, b, point));
            if (a && b) Host.Send(b.gameObject, message, Contact(b, a, point));
        }

        static Collision2D Contact(Collider2D self, Collider2D other, Vector2 point)
        {
            var normal = (self.Center - other.Center).normalized;
            var velocity = (self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector2.zero)
                         - (other.attachedRigidbody != null ? other.attachedRigidbody.velocity : Vector2.zero);
            return new Collision2D
            {
                gameObject = other.gameObject, collider = other, otherCollider = self, relativeVelocity = velocity,
                contacts = new[] { new ContactPoint2D { point = point, normal = normal } }
            };
        }

        static bool Overlap(Collider2D a, Collider2D b, out Vector2 point)
        {
            Vector2 ha = Half(a), hb = Half(b);
            Vector2 ca = a.Center, cb = b.Center;
            point = (ca + cb) * 0.5f;
            if (a is CircleCollider2D ra && b is CircleCollider2D rb)
            {
                var d = cb - ca;
                if (d.magnitude > ra.radius + rb.radius) return false;
                point = ca + d.normalized * ra.radius;
                return true;
            }
            if (a is CircleCollider2D circle && b is BoxCollider2D) return CircleBox(circle, ca, cb, hb, out point);
            if (b is CircleCollider2D circle2 && a is BoxCollider2D) return CircleBox(circle2, cb, ca, ha, out point);
            return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y;
        }

        static bool CircleBox(CircleCollider2D circle, Vector2 c, Vector2 boxCenter, Vector2 half, out Vector2 point)
        {
            point = new Vector2(Mathf.Clamp(c.x, boxCenter.x - half.x, boxCenter.x + half.x), Mathf.Clamp(c.y, boxCenter.y - half.y, boxCenter.y + half.y));
            return (point - c).magnitude <= circle.radius;
        }

        static Vector2 Half(Collider2D c)
        {
            if (c is BoxCollider2D box) return box.size * 0.5f;
            if (c is CircleCollider2D circle) return new Vector2(circle.radius, circle.radius);
            return Vector2.zero;
        }
    }
}
