// Stand-in for the Unity engine, not Unity itself (no PhysX): rigid bodies that integrate
// velocity, sphere and axis-aligned box colliders, queries, and collision-enter messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1.0f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;

        /// <summary>Changes the velocity at once; a kinematic body ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity += Change(force, mode);
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity += Change(force, mode);
                angularVelocity += Vector3.Cross(position - transform.position, Change(force, mode));
            }
        }

        private Vector3 Change(Vector3 force, ForceMode mode) => mode switch
        {
            ForceMode.Force => force * Time.fixedDeltaTime / mass,
            ForceMode.Acceleration => force * Time.fixedDeltaTime,
            ForceMode.Impulse => force / mass,
            _ => force,
        };
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>The point of the shape nearest to p; p itself when inside.</summary>
        internal abstract Vector3 ClosestPoint(Vector3 p);
        /// <summary>
        /// This stub finds contacts only for a sphere against another collider, so two boxes never
        /// collide or send OnCollisionEnter, unlike Unity.
        /// </summary>
        internal abstract bool Crosses(Vector3 start, Vector3 end);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter => transform.position + center;

        internal override Vector3 ClosestPoint(Vector3 p) => (p - WorldCenter).magnitude <= radius ? p : WorldCenter + (p - WorldCenter).normalized * radius;

        internal override bool Crosses(Vector3 start, Vector3 end)
        {
            var line = end - start;
            var t = System.Math.Clamp(Vector3.Dot(WorldCenter - start, line) / line.sqrMagnitude, 0, 1);
            return (start + line * t - WorldCenter).magnitude <= radius;
        }
    }

    /// <summary>Axis-aligned: the transform's rotation is ignored.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The transform's scale is ignored too, unlike Unity, which scales the box size.
        /// </summary>
        private Vector3 Min => transform.position + center - size / 2;
        private Vector3 Max => transform.position + center + size / 2;

        internal override Vector3 ClosestPoint(Vector3 p) => new Vector3(System.Math.Clamp(p.x, Min.x, Max.x), System.Math.Clamp(p.y, Min.y, Max.y), System.Math.Clamp(p.z, Min.z, Max.z));

        internal override bool Crosses(Vector3 start, Vector3 end)
        {
            float enter = 0, exit = 1;
            for (int i = 0; i < 3; i++)
            {
                float d = end[i] - start[i];
                if (System.MathF.Abs(d) < 1e-8f)
                {
                    if (start[i] < Min[i] || start[i] > Max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float a = (Min[i] - start[i]) / d, b = (Max[i] - start[i]) / d;
                enter = System.MathF.Max(enter, System.MathF.Min(a, b));
                exit = System.MathF.Min(exit, System.MathF.Max(a, b));
            }
            return enter <= exit;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    /// <summary>Describes the other side of a contact.</summary>
    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts;
        public Vector3 impulse;

        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
        public int contactCount => contacts.Length;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// Crosses also reports a line that starts inside a collider, which Unity's Linecast does
        /// not detect.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Host.Live<Collider>().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) && c.Crosses(start, end));

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = -5) =>
            Host.Live<Collider>().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (c.ClosestPoint(position) - position).magnitude < radius);

        /// <summary>
        /// Moves the bodies, pushes them out of static colliders, and sends OnCollisionEnter for
        /// each sphere that began to overlap another collider.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var body in Host.Live<Rigidbody>().Where(b => !b.isKinematic))
            {
                body.velocity = (body.velocity + (body.useGravity ? gravity * dt : Vector3.zero)) / (1 + body.drag * dt);
                // Angular velocity is damped but never turns the transform, unlike Unity, which
                // rotates the body.
                body.angularVelocity /= 1 + body.angularDrag * dt;
                body.transform.position += body.velocity * dt;
            }

            // Triggers are dropped here, so this stub never sends OnTriggerEnter, unlike Unity.
            var colliders = Host.Live<Collider>().Where(c => !c.isTrigger).ToList();
            var contacts = new List<(SphereCollider a, Collider b, Rigidbody bodyA, Rigidbody bodyB, Vector3 point, Vector3 normal, float depth)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = colliders[i] is SphereCollider ? (colliders[i], colliders[j]) : (colliders[j], colliders[i]);
                    var bodyA = Dynamic(a);
                    var bodyB = Dynamic(b);
                    if (a is SphereCollider sphere && a.gameObject != b.gameObject && (bodyA || bodyB))
                    {
                        var point = b.ClosestPoint(sphere.WorldCenter);
                        var offset = point - sphere.WorldCenter;
                        if (offset.magnitude < sphere.radius)
                        {
                            contacts.Add((sphere, b, bodyA, bodyB, point, offset.magnitude > 1e-5f ? offset.normalized : -Vector3.up, sphere.radius - offset.magnitude));
                        }
                    }
                }
            }

            // Impulses are taken at impact; the messages go out once bodies stand clear of static
            // colliders, so a body resting on the floor reports no fall speed.
            var entered = contacts.Where(c => !s_touching.Contains((c.a, c.b))).Select(c =>
            {
                // Closing speed times the reduced mass; a kinematic or static side has infinite mass.
                float closing = System.MathF.Max(0, Vector3.Dot(Velocity(c.bodyA) - Velocity(c.bodyB), c.normal));
                return (c.a, c.b, c.point, impulse: c.normal * closing / ((c.bodyA ? 1 / c.bodyA.mass : 0) + (c.bodyB ? 1 / c.bodyB.mass : 0)));
            }).ToList();
            s_touching.Clear();
            s_touching.UnionWith(contacts.Select(c => ((Collider)c.a, c.b)));

            foreach (var c in contacts.Where(c => !c.a.GetComponent<Rigidbody>() || !c.b.GetComponent<Rigidbody>()))
            {
                var body = c.bodyA ? c.bodyA : c.bodyB;
                var outward = c.bodyA ? -c.normal : c.normal;
                body.transform.position += outward * c.depth;
                body.velocity -= outward * System.MathF.Min(0, Vector3.Dot(body.velocity, outward));
            }

            foreach (var c in entered)
            {
                Send(c.a, c.b, c.point, c.impulse);
                Send(c.b, c.a, c.point, c.impulse);
            }
        }

        private static Rigidbody Dynamic(Collider collider)
        {
            var body = collider.GetComponent<Rigidbody>();
            return body && !body.isKinematic ? body : null;
        }

        private static Vector3 Velocity(Rigidbody body) => body ? body.velocity : Vector3.zero;

        private static void Send(Collider self, Collider other, Vector3 point, Vector3 impulse)
        {
            var collision = new Collision { collider = other, rigidbody = other.GetComponent<Rigidbody>(), contacts = new[] { new ContactPoint { point = point } }, impulse = impulse };
            foreach (var component in self.gameObject.m_components.ToArray())
            {
                Host.Send(component, "OnCollisionEnter", collision);
            }
        }
    }
}
