// A plain stand-in for the parts of Unity's 2D physics that src/ calls; it is not Unity's physics.
// Every collider is an axis-aligned box of its size around its object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float angularVelocity;
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        public bool freezeRotation;

        // Every mass is 1.
        public void AddForce(Vector2 force, ForceMode2D mode) => linearVelocity += force;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = new(1, 1);

        /// <summary>
        /// The box ignores the object's scale and any collider offset, which Unity applies.
        /// </summary>
        internal Vector2 Min => (Vector2)transform.position - size / 2;
        internal Vector2 Max => Min + size;
    }

    public class BoxCollider2D : Collider2D { }

    public class CapsuleCollider2D : Collider2D { }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new(0, -9.81f);

        private const int IgnoreRaycastLayer = 2;
        private static HashSet<(Collider2D, Collider2D)> touching = new();

        private static Collider2D[] Colliders() =>
            Engine.objects.SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.Live).ToArray();

        // Creation order, triggers included, Ignore Raycast layer left out (Unity's default mask).
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c => c.gameObject.layer != IgnoreRaycastLayer && Touches(c, point, radius)).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircleAll(point, radius).FirstOrDefault();

        // Only zero-length rays are cast here: a pick at the point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new() { collider = OverlapCircle(origin, 0) };

        private static bool Touches(Collider2D c, Vector2 point, float radius)
        {
            Vector2 min = c.Min, max = c.Max;
            float dx = Math.Clamp(point.x, min.x, max.x) - point.x, dy = Math.Clamp(point.y, min.y, max.y) - point.y;
            float distance = dx * dx + dy * dy;
            return distance == 0 || distance < radius * radius;
        }

        private static bool Overlap(Collider2D a, Collider2D b) =>
            a.Min.x < b.Max.x && b.Min.x < a.Max.x && a.Min.y < b.Max.y && b.Min.y < a.Max.y;

        // Bodies do not collide with bodies; a Dynamic one is pushed out of static colliders.
        internal static void Step()
        {
            HashSet<(Collider2D, Collider2D)> touchingNow = new();
            var colliders = Colliders();
            foreach (var body in Engine.objects.Select(o => o.GetComponent<Rigidbody2D>()).ToArray())
            {
                if (!body || !body.simulated || !body.gameObject.activeInHierarchy) continue;
                if (body.bodyType == RigidbodyType2D.Dynamic) body.linearVelocity += gravity * Time.fixedDeltaTime;
                body.transform.position += (Vector3)(body.linearVelocity * Time.fixedDeltaTime);
                foreach (var own in body.gameObject.components.OfType<Collider2D>().ToArray())
                    foreach (var other in colliders)
                    {
                        if (!body || !own.Live || !other.Live || other.gameObject == body.gameObject || !Overlap(own, other)) continue;
                        bool trigger = own.isTrigger || other.isTrigger;
                        if (!trigger && (body.bodyType != RigidbodyType2D.Dynamic || other.GetComponent<Rigidbody2D>() is { simulated: true })) continue;
                        if (!trigger) PushOut(body, own, other);
                        if (!touchingNow.Add((own, other)) || touching.Contains((own, other))) continue;
                        // Only Enter messages are sent; Unity also sends Stay and Exit messages
                        // for pairs that go on touching or separate.
                        if (trigger) Message(own, other, "OnTriggerEnter2D", other, own);
                        else Message(own, other, "OnCollisionEnter2D", new Collision2D { collider = other }, new Collision2D { collider = own });
                    }
            }
            touching = touchingNow;
        }

        private static void Message(Collider2D a, Collider2D b, string message, object toA, object toB)
        {
            a.gameObject.SendMessage(message, toA);
            b.gameObject.SendMessage(message, toB);
        }

        // Out along the axis of least overlap, stopping the body on that axis.
        private static void PushOut(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            Vector2 min = own.Min, max = own.Max, otherMin = other.Min, otherMax = other.Max;
            Vector2 half = own.size / 2;
            float left = max.x - otherMin.x, right = otherMax.x - min.x, down = max.y - otherMin.y, up = otherMax.y - min.y;
            var position = body.transform.position;
            var velocity = body.linearVelocity;
            if (Math.Min(left, right) < Math.Min(down, up))
            {
                position.x = left < right ? otherMin.x - half.x : otherMax.x + half.x;
                velocity.x = 0;
            }
            else
            {
                position.y = down < up ? otherMin.y - half.y : otherMax.y + half.y;
                velocity.y = 0;
            }
            body.transform.position = position;
            body.linearVelocity = velocity;
        }
    }
}
