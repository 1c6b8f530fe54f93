// Stand-in for the Unity engine's 2D physics: bodies, axis-aligned box colliders, triggers and rays.
// Only what the game's scripts and its host call; not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionY = 2,
        FreezeRotation = 4
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1.0f;
        public float gravityScale = 1.0f;
        public float drag;
        public RigidbodyConstraints2D constraints;
        private Vector2 m_force;

        public void AddForce(Vector2 force) => m_force += force;

        internal void Step()
        {
            float dt = Time.deltaTime;
            velocity += (Physics2D.gravity * gravityScale + m_force / mass) * dt;
            velocity *= 1.0f / (1.0f + drag * dt);
            m_force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                velocity.y = 0.0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
            {
                transform.rotation = Quaternion.Euler(0.0f, 0.0f, transform.rotation.angle + angularVelocity * dt);
            }
            if (Move(new Vector2(velocity.x * dt, 0.0f)))
            {
                velocity.x = 0.0f;
            }
            if (Move(new Vector2(0.0f, velocity.y * dt)))
            {
                velocity.y = 0.0f;
            }
        }

        /// <summary>
        /// Moves along one axis and stops against solid colliders; true when it stopped.
        /// </summary>
        private bool Move(Vector2 delta)
        {
            if (delta.x == 0.0f && delta.y == 0.0f)
            {
                return false;
            }
            transform.position += (Vector3)delta;
            var solids = Physics2D.Colliders().Where(c => !c.isTrigger).ToList();
            bool stopped = false;
            foreach (var own in solids.Where(c => c.attachedRigidbody == this))
            {
                foreach (var other in solids.Where(c => c.attachedRigidbody != this))
                {
                    var (a, b) = (own.Box, other.Box);
                    if (Physics2D.Overlap(a, b))
                    {
                        transform.position += (Vector3)(delta.x > 0.0f ? new Vector2(b.min.x - a.max.x, 0.0f)
                            : delta.x < 0.0f ? new Vector2(b.max.x - a.min.x, 0.0f)
                            : delta.y > 0.0f ? new Vector2(0.0f, b.min.y - a.max.y)
                            : new Vector2(0.0f, b.max.y - a.min.y));
                        // A solid contact only stops the body, and no OnCollisionEnter2D or other
                        // collision message is sent. Unity sends those.
                        stopped = true;
                    }
                }
            }
            return stopped;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>
        /// The body on this object or on a parent.
        /// </summary>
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

        internal abstract (Vector2 min, Vector2 max) Box { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1.0f, 1.0f);
        public Vector2 offset;

        internal override (Vector2 min, Vector2 max) Box
        {
            get
            {
                // The transform's rotation is ignored, so the box is always axis-aligned. In Unity
                // a box collider turns with its transform.
                var centre = (Vector2)transform.position + offset;
                return (centre - size / 2.0f, centre + size / 2.0f);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Here gravity is a read-only field. Unity's Physics2D.gravity is a property that can be
        /// set.
        /// </summary>
        public static readonly Vector2 gravity = new Vector2(0.0f, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> s_touching = new();

        /// <summary>
        /// Every enabled collider that the ray crosses, triggers included, nearest first.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var collider in Colliders())
            {
                var (min, max) = collider.Box;
                float near = 0.0f, far = distance;
                Slab(origin.x, direction.x, min.x, max.x, ref near, ref far);
                Slab(origin.y, direction.y, min.y, max.y, ref near, ref far);
                if (near <= far)
                {
                    hits.Add(new RaycastHit2D { collider = collider, point = origin + direction * near, distance = near });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static void Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (direction == 0.0f)
            {
                far = origin < min || origin > max ? -1.0f : far;
                return;
            }
            float a = (min - origin) / direction, b = (max - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
        }

        internal static List<Collider2D> Colliders() => GameObject.Live<Collider2D>().Where(c => c.enabled).ToList();

        // Boxes that merely touch, or overlap by less than a thousandth, do not count.
        internal static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.min.x < b.max.x - 0.001f && b.min.x < a.max.x - 0.001f && a.min.y < b.max.y - 0.001f && b.min.y < a.max.y - 0.001f;

        /// <summary>
        /// Moves the bodies, then tells both sides of each trigger overlap in which a body takes part.
        /// </summary>
        internal static void Step()
        {
            GameObject.Live<Rigidbody2D>().ForEach(body => body.Step());
            var colliders = Colliders();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = bodies[i], bodyB = bodies[j];
                    if ((a.isTrigger || b.isTrigger) && (bodyA != null || bodyB != null) && bodyA != bodyB && Overlap(a.Box, b.Box))
                    {
                        touching.Add((a, b));
                    }
                }
            }
            foreach (var pair in s_touching.Except(touching).ToList())
            {
                Tell(pair, "OnTriggerExit2D");
            }
            foreach (var pair in touching)
            {
                Tell(pair, s_touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
            s_touching = touching;
        }

        private static void Tell((Collider2D a, Collider2D b) pair, string message)
        {
            Tell(pair.a, pair.b, message);
            Tell(pair.b, pair.a, message);
        }

        private static void Tell(Collider2D receiver, Collider2D other, string message)
        {
            var body = receiver.attachedRigidbody;
            receiver.gameObject.SendMessage(message, other);
            if (body != null && body.gameObject != receiver.gameObject)
            {
                body.gameObject.SendMessage(message, other);
            }
        }
    }
}
