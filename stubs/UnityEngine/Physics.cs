// Engine stand-in: plain replacement of the engine's physics (bodies, box and sphere colliders, contacts, queries; not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only two modes here. Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Rigidbody : Component
    {
        private const float Gravity = 9.81f;
        private const float GroundFriction = 6f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        [field: SerializeField]
        public float mass { get; set; } = 1f;
        [field: SerializeField]
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 position => transform.position;

        // Linear falloff to nothing at the radius (a zero radius reaches everywhere at full force);
        // the push points from the explosion, lowered by upwardsModifier, to the body.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            Vector3 bodyPosition = position;
            float distance = (bodyPosition - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = (bodyPosition - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            if (direction.sqrMagnitude == 0f)
            {
                direction = Vector3.up;
            }
            Vector3 change = direction * (explosionForce * falloff / mass);
            velocity += mode == ForceMode.Force ? change * Time.fixedDeltaTime : change;
        }

        // Gravity above the ground plane y = 0, held on it, with plain friction so bodies come to rest.
        internal void Integrate(float deltaTime)
        {
            // Unity has no built-in ground plane, so its bodies fall until a collider stops them,
            // with drag applied. Here y = 0 always catches them, colliders never push back and
            // angularVelocity is never applied.
            Vector3 point = transform.position;
            Vector3 speed = velocity;
            if (point.y > 0f)
            {
                speed.y -= Gravity * deltaTime;
            }
            point += speed * deltaTime;
            if (point.y <= 0f)
            {
                point.y = 0f;
                speed.y = MathF.Max(speed.y, 0f);
                float planar = MathF.Sqrt(speed.x * speed.x + speed.z * speed.z);
                if (planar > 0f)
                {
                    float scale = MathF.Max(0f, planar - GroundFriction * deltaTime) / planar;
                    speed.x *= scale;
                    speed.z *= scale;
                }
            }
            transform.position = point;
            velocity = speed;
        }
    }

    public abstract class Collider : Component
    {
        [field: SerializeField]
        public bool enabled { get; set; } = true;
        [field: SerializeField]
        public bool isTrigger { get; set; }

        // World axis-aligned box; scale is ignored.
        public abstract Bounds bounds { get; }

        // The nearest Rigidbody on this object or its ancestors.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform current = transform; current is not null; current = current.parentTransform)
                {
                    Rigidbody body = current.gameObject.GetComponent<Rigidbody>();
                    if (body is not null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal bool IsQueryable => enabled && IsLive;
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }
        [field: SerializeField]
        public Vector3 size { get; set; } = Vector3.one;

        // The box of the rotated corners.
        public override Bounds bounds
        {
            get
            {
                Quaternion rotation = transform.rotation;
                Vector3 half = size * 0.5f;
                Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
                Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
                Vector3 az = rotation * new Vector3(0f, 0f, half.z);
                Vector3 extents = new Vector3(
                    MathF.Abs(ax.x) + MathF.Abs(ay.x) + MathF.Abs(az.x),
                    MathF.Abs(ax.y) + MathF.Abs(ay.y) + MathF.Abs(az.y),
                    MathF.Abs(ax.z) + MathF.Abs(ay.z) + MathF.Abs(az.z));
                return new Bounds(transform.position + rotation * center, extents * 2f);
            }
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField]
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds => new Bounds(transform.position, Vector3.one * (radius * 2f));
    }

    // What one side learns about the other side of a contact.
    public class Collision
    {
        internal Collision(Collider collider, Rigidbody rigidbody, Vector3 relativeVelocity, Vector3 point)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint(point) };
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public GameObject gameObject => rigidbody is not null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point)
        {
            this.point = point;
        }

        public Vector3 point { get; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        private static HashSet<(int, int)> overlappingPairs = new HashSet<(int, int)>();

        public static int defaultSolverIterations { get; set; } = 6;

        // Colliders whose bounds touch the sphere, triggers included.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in PlayerLoop.colliders)
            {
                if (!collider.IsQueryable)
                {
                    continue;
                }
                Bounds bounds = collider.bounds;
                Vector3 closest = Vector3.Min(Vector3.Max(position, bounds.min), bounds.max);
                if ((closest - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        // The nearest bounds hit on the mask's layers, triggers included; like the engine, a collider
        // that contains the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 unit = direction.normalized;
            if (unit.sqrMagnitude == 0f)
            {
                return false;
            }
            float nearest = maxDistance;
            bool hit = false;
            foreach (Collider collider in PlayerLoop.colliders)
            {
                if (!collider.IsQueryable || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                // The bounds box stands in for every shape, so a ray can hit the corner of a
                // sphere's box. Unity tests the real sphere surface.
                if (RayEntry(collider.bounds, origin, unit, out float distance) && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = collider, point = origin + unit * distance };
                    hit = true;
                }
            }
            return hit;
        }

        private static bool RayEntry(Bounds bounds, Vector3 origin, Vector3 direction, out float entry)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float start = Axis(origin, axis);
                float step = Axis(direction, axis);
                if (MathF.Abs(step) < 1e-8f)
                {
                    if (start < Axis(min, axis) || start > Axis(max, axis))
                    {
                        entry = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (Axis(min, axis) - start) / step;
                float t2 = (Axis(max, axis) - start) / step;
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            entry = near;
            return near <= far && near >= 0f;
        }

        private static float Axis(Vector3 vector, int axis)
        {
            return axis == 0 ? vector.x : axis == 1 ? vector.y : vector.z;
        }

        // One fixed step: move the free bodies, then report the pairs that began to overlap.
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in PlayerLoop.rigidbodies.ToArray())
            {
                if (!body.isKinematic && body.IsLive)
                {
                    body.Integrate(deltaTime);
                }
            }

            List<(Collider Collider, Bounds Bounds, Rigidbody Body)> entries = new List<(Collider, Bounds, Rigidbody)>();
            foreach (Collider collider in PlayerLoop.colliders)
            {
                if (!collider.IsQueryable)
                {
                    continue;
                }
                Rigidbody body = collider.attachedRigidbody;
                if (body is null || body.detectCollisions)
                {
                    entries.Add((collider, collider.bounds, body));
                }
            }
            entries.Sort((a, b) => a.Bounds.min.x.CompareTo(b.Bounds.min.x));

            HashSet<(int, int)> overlapping = new HashSet<(int, int)>();
            List<(int, int)> begun = new List<(int, int)>();
            for (int i = 0; i < entries.Count; i++)
            {
                for (int j = i + 1; j < entries.Count && entries[j].Bounds.min.x <= entries[i].Bounds.max.x; j++)
                {
                    if (ReferenceEquals(entries[i].Body, entries[j].Body) || !entries[i].Bounds.Intersects(entries[j].Bounds))
                    {
                        continue;
                    }
                    int first = entries[i].Collider.GetInstanceID();
                    int second = entries[j].Collider.GetInstanceID();
                    (int, int) key = first < second ? (first, second) : (second, first);
                    overlapping.Add(key);
                    if (!overlappingPairs.Contains(key))
                    {
                        begun.Add((i, j));
                    }
                }
            }
            overlappingPairs = overlapping;

            // Overlapping bodies are never pushed apart, and only enter messages exist. Unity
            // resolves the contact and also sends OnCollisionStay/Exit and OnTriggerStay/Exit.
            foreach ((int i, int j) in begun)
            {
                var a = entries[i];
                var b = entries[j];
                if (a.Collider.isTrigger || b.Collider.isTrigger)
                {
                    SendTrigger(a.Collider, a.Body, b.Collider);
                    SendTrigger(b.Collider, b.Body, a.Collider);
                }
                else
                {
                    // Two kinematic bodies, or a kinematic body and a collider with no body, still
                    // get OnCollisionEnter here. Unity sends collision messages only when a
                    // non-kinematic body is involved.
                    Vector3 point = (Vector3.Max(a.Bounds.min, b.Bounds.min) + Vector3.Min(a.Bounds.max, b.Bounds.max)) * 0.5f;
                    SendCollision(a.Collider, a.Body, b.Collider, b.Body, point);
                    SendCollision(b.Collider, b.Body, a.Collider, a.Body, point);
                }
            }
        }

        private static void SendTrigger(Collider self, Rigidbody body, Collider other)
        {
            PlayerLoop.SendToObject(self.gameObject, "OnTriggerEnter", other);
            if (body is not null && !ReferenceEquals(body.gameObject, self.gameObject))
            {
                PlayerLoop.SendToObject(body.gameObject, "OnTriggerEnter", other);
            }
        }

        private static void SendCollision(Collider self, Rigidbody body, Collider other, Rigidbody otherBody, Vector3 point)
        {
            Vector3 relativeVelocity = (body is null ? Vector3.zero : body.velocity) - (otherBody is null ? Vector3.zero : otherBody.velocity);
            GameObject receiver = body is null ? self.gameObject : body.gameObject;
            PlayerLoop.SendToObject(receiver, "OnCollisionEnter", new Collision(other, otherBody, relativeVelocity, point));
        }

        internal static void Reset()
        {
            overlappingPairs.Clear();
            defaultSolverIterations = 6;
        }
    }
}
