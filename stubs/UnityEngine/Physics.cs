// Stand-in for the Unity engine (UnityEngine): not the engine; only what this project's scripts call, so they can run without it.
// Physics without a physics engine: bodies move by their velocity, colliders are boxes that line and
// ray casts find. Collisions are not detected: the engine's part sends OnCollisionEnter2D and
// OnTriggerEnter2D itself with GameObject.SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// A body of mass 1. While awake, each frame moves its object by velocity * Time.fixedDeltaTime.
    /// As in the engine, setting a non-zero velocity or adding a force wakes it.
    /// </summary>
    public class Rigidbody2D : Component {
        Vector2 v;
        bool awake = true;

        public Vector2 velocity {
            get { return v; }
            set {
                v = value;
                if (value.x != 0 || value.y != 0) {
                    awake = true;
                }
            }
        }

        /// <summary>
        /// A continuous force: velocity += force * Time.fixedDeltaTime.
        /// </summary>
        public void AddForce(Vector2 force) {
            velocity = v + force * Time.fixedDeltaTime;
        }

        public void Sleep() { awake = false; }
        public void WakeUp() { awake = true; }

        internal void Step(float delta) {
            if (awake) {
                transform.position = transform.position + (Vector3)(v * delta);
            }
        }
    }

    /// <summary>
    /// A box: the object's position, with the world scale as x and y size, and no depth.
    /// </summary>
    public class Collider2D : Behaviour {
        public Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
            }
        }
    }

    public struct ContactPoint2D {
        internal ContactPoint2D(Vector2 point) { this.point = point; }

        public Vector2 point { get; }
    }

    public class Collision2D {
        /// <summary>
        /// For the engine's part: a collision with the other collider, touching at point.
        /// </summary>
        public Collision2D(Collider2D other, Vector2 point) {
            transform = other.transform;
            contacts = new[] { new ContactPoint2D(point) };
        }

        /// <summary>
        /// The other object's transform.
        /// </summary>
        public Transform transform { get; }

        public ContactPoint2D[] contacts { get; }
    }

    public struct RaycastHit2D {
        internal RaycastHit2D(Vector2 point, Collider2D collider) {
            this.point = point;
            this.collider = collider;
        }

        public Vector2 point { get; }
        public Collider2D collider { get; }
        public Transform transform { get { return collider?.transform; } }
    }

    public struct RaycastHit {
        internal RaycastHit(Vector3 point, Transform transform) {
            this.point = point;
            this.transform = transform;
        }

        public Vector3 point { get; }
        public Transform transform { get; }
    }

    public static class Physics2D {
        /// <summary>
        /// The enabled colliders on running objects that the segment crosses, nearest first, each
        /// with the point where the segment enters its box (the start, for a box around it).
        /// </summary>
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) {
            Vector2 d = end - start;
            var hits = new List<(float, RaycastHit2D)>();
            foreach (Collider2D c in Colliders()) {
                Bounds b = c.bounds;
                float t0 = 0, t1 = 1;
                if (Cast.Slab(start.x, d.x, b.min.x, b.max.x, ref t0, ref t1) && Cast.Slab(start.y, d.y, b.min.y, b.max.y, ref t0, ref t1)) {
                    hits.Add((t0, new RaycastHit2D(start + d * t0, c)));
                }
            }
            return hits.OrderBy(h => h.Item1).Select(h => h.Item2).ToArray();
        }

        internal static IEnumerable<Collider2D> Colliders() {
            return Engine.Live<Collider2D>().Where(c => c.enabled);
        }
    }

    public static class Physics {
        /// <summary>
        /// Casts the ray, without end, against the same boxes as Physics2D (flat, at their
        /// object's z), nearest first.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray) {
            Vector3 o = ray.origin, d = ray.direction;
            var hits = new List<(float, RaycastHit)>();
            foreach (Collider2D c in Physics2D.Colliders()) {
                Bounds b = c.bounds;
                float t0 = 0, t1 = float.PositiveInfinity;
                if (Cast.Slab(o.x, d.x, b.min.x, b.max.x, ref t0, ref t1) && Cast.Slab(o.y, d.y, b.min.y, b.max.y, ref t0, ref t1)
                    && Cast.Slab(o.z, d.z, b.min.z, b.max.z, ref t0, ref t1)) {
                    hits.Add((t0, new RaycastHit(ray.GetPoint(t0), c.transform)));
                }
            }
            return hits.OrderBy(h => h.Item1).Select(h => h.Item2).ToArray();
        }
    }

    static class Cast {
        /// <summary>
        /// Narrows [t0, t1] to the part of origin + t * direction inside [min, max] on one axis;
        /// false when nothing is left.
        /// </summary>
        internal static bool Slab(float origin, float direction, float min, float max, ref float t0, ref float t1) {
            if (direction == 0) {
                return origin >= min && origin <= max && t0 <= t1;
            }
            float a = (min - origin) / direction, b = (max - origin) / direction;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }
    }
}
