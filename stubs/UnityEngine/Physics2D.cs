// Stand-in for the Unity engine: plain 2D physics. Dynamic bodies integrate forces each step (no
// built-in gravity); colliders are boxes aligned to the axes; an overlap sends OnTriggerStay2D, or
// pushes the dynamic body out and sends OnCollisionStay2D with the normal toward the receiver.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static,
    }

    public class Rigidbody2D : Component
    {
        private RigidbodyType2D m_BodyType;
        private float m_Inertia;
        private Vector2 m_Force;
        private float m_Torque;
        public Vector2 velocity;
        public float angularVelocity;                                   // Degrees per second.
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    velocity = Vector2.zero;
                    angularVelocity = 0f;
                }
            }
        }

        /// <summary>
        /// From the box collider beside it unless set.
        /// </summary>
        public float inertia
        {
            get
            {
                BoxCollider2D box = GetComponent<BoxCollider2D>();
                return m_Inertia > 0f ? m_Inertia : box == null ? mass : mass * box.size.sqrMagnitude / 12f;
            }
            set { m_Inertia = value; }
        }

        public void AddForce(Vector2 force) { m_Force += force; }
        public void AddTorque(float torque) { m_Torque += torque; }

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            Vector2 arm = position - (Vector2)transform.position;
            m_Force += force;
            m_Torque += arm.x * force.y - arm.y * force.x;
        }

        internal void Integrate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                velocity = (velocity + m_Force / mass * dt) * (1f / (1f + drag * dt));
                angularVelocity = (angularVelocity + m_Torque / inertia * dt * Mathf.Rad2Deg) * (1f / (1f + angularDrag * dt));
            }
            m_Force = Vector2.zero;
            m_Torque = 0f;
            if (m_BodyType != RigidbodyType2D.Static)
            {
                transform.position += (Vector3)(velocity * dt);
                transform.angle += angularVelocity * dt;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, size); } }
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;

        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics2D
    {
        private static Collider2D[] Colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
        }

        /// <summary>
        /// The nearest box on the mask's layers that the ray meets within distance.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D { distance = float.MaxValue };
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                float near = 0f, far = distance;
                if (Slab(origin.x, direction.x, b.min.x, b.max.x, ref near, ref far)
                    && Slab(origin.y, direction.y, b.min.y, b.max.y, ref near, ref far) && near < best.distance)
                {
                    best = new RaycastHit2D { collider = c, distance = near, point = origin + direction * near };
                }
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Mathf.Abs(direction) < 1e-8f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.Integrate(dt);
            }
            Collider2D[] colliders = Colliders();
            List<(Collider2D, string, object)> messages = new List<(Collider2D, string, object)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collide(colliders[i], colliders[j], messages);
                }
            }
            foreach ((Collider2D receiver, string message, object value) in messages)
            {
                receiver.gameObject.SendMessage(message, value);
                Rigidbody2D body = receiver.attachedRigidbody;
                if (body != null && body.gameObject != receiver.gameObject)
                {
                    body.gameObject.SendMessage(message, value);
                }
            }
        }

        private static void Collide(Collider2D a, Collider2D b, List<(Collider2D, string, object)> messages)
        {
            Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
            bool dynamicA = bodyA != null && bodyA.bodyType == RigidbodyType2D.Dynamic;
            bool dynamicB = bodyB != null && bodyB.bodyType == RigidbodyType2D.Dynamic;
            if (bodyA == bodyB || (!dynamicA && !dynamicB))
            {
                return;
            }
            Bounds boundsA = a.bounds, boundsB = b.bounds;
            float dx = Mathf.Min(boundsA.max.x, boundsB.max.x) - Mathf.Max(boundsA.min.x, boundsB.min.x);
            float dy = Mathf.Min(boundsA.max.y, boundsB.max.y) - Mathf.Max(boundsA.min.y, boundsB.min.y);
            if (dx <= 0f || dy <= 0f)
            {
                return;
            }
            if (a.isTrigger || b.isTrigger)
            {
                messages.Add((a, "OnTriggerStay2D", b));
                messages.Add((b, "OnTriggerStay2D", a));
                return;
            }
            // The normal points from b toward a along the axis of least overlap.
            Vector2 normal = dx < dy ? new Vector2(Mathf.Sign(boundsA.center.x - boundsB.center.x), 0f)
                : new Vector2(0f, Mathf.Sign(boundsA.center.y - boundsB.center.y));
            float depth = Mathf.Min(dx, dy);
            float shareA = dynamicA && dynamicB ? bodyB.mass / (bodyA.mass + bodyB.mass) : dynamicA ? 1f : 0f;
            Vector2 velocityA = dynamicA ? bodyA.velocity : Vector2.zero, velocityB = dynamicB ? bodyB.velocity : Vector2.zero;
            float closing = Vector2.Dot(velocityA - velocityB, normal);
            if (dynamicA)
            {
                bodyA.transform.position += (Vector3)(normal * depth * shareA);
                bodyA.velocity -= closing < 0f ? normal * closing * shareA : Vector2.zero;
            }
            if (dynamicB)
            {
                bodyB.transform.position -= (Vector3)(normal * depth * (1f - shareA));
                bodyB.velocity += closing < 0f ? normal * closing * (1f - shareA) : Vector2.zero;
            }
            Vector2 point = new Vector2(Mathf.Max(boundsA.min.x, boundsB.min.x) + dx / 2f, Mathf.Max(boundsA.min.y, boundsB.min.y) + dy / 2f);
            messages.Add((a, "OnCollisionStay2D", new Collision2D { collider = b, contacts = new[] { new ContactPoint2D { point = point, normal = normal } } }));
            messages.Add((b, "OnCollisionStay2D", new Collision2D { collider = a, contacts = new[] { new ContactPoint2D { point = point, normal = -normal } } }));
        }
    }
}
