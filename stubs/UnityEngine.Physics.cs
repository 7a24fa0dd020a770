// Stand-in for UnityEngine's physics: a plain sphere world, not a physics engine. Bodies move by their
// velocity and slow by drag; spheres that begin to overlap raise OnTriggerEnter or OnCollisionEnter and
// solid ones bounce elastically (a body frozen by its constraints acts as a wall). Axis-aligned boxes (the
// table's cushions) are walls that moving spheres bounce off. No gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float maxAngularVelocity = 7f;
        public RigidbodyConstraints constraints;

        internal bool frozen { get { return (constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            // The turn is torque divided by mass here, with no inertia tensor, unlike Unity, which
            // divides by the body's inertia.
            angularVelocity += Change(Vector3.Cross(position - transform.position, force), mode);
        }
        Vector3 Change(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            return mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        /// <summary>
        /// WakeUp does nothing in this stub, as no body here is ever asleep.
        /// </summary>
        public void WakeUp() { }

        internal void Move(float dt)
        {
            Vector3 v = velocity;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            transform.position += v * dt;
            float keep = Mathf.Max(0f, 1f - drag * dt);
            velocity = v * keep;
            // Angular velocity is only damped and capped here: it never turns the transform, and
            // rotation constraints are not applied, as they are in Unity.
            angularVelocity *= keep;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    [Serializable]
    public class PhysicMaterial { public float bounciness; }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public PhysicMaterial material = new PhysicMaterial();
        /// <summary>
        /// Only the collider's own object is searched here, while Unity also finds a rigidbody on a
        /// parent.
        /// </summary>
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Only the x scale of the local transform counts here, while Unity uses the largest axis
        /// of the world scale.
        /// </summary>
        internal float worldRadius { get { return radius * transform.localScale.x; } }
    }

    /// <summary>An axis-aligned box around its transform's position plus center; it does not turn.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Closest(Vector3 p)
        {
            Vector3 c = transform.position + center, h = size / 2;
            return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        const int Substeps = 4;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<SphereCollider> Spheres(int layerMask) { return Colliders<SphereCollider>(layerMask); }

        static List<T> Colliders<T>(int layerMask) where T : Collider
        {
            return Engine.live.Where(g => !g.destroyed && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<T>()).Where(c => c.enabled).ToList();
        }

        internal static void Step(float dt)
        {
            for (int s = 0; s < Substeps; s++)
            {
                foreach (Rigidbody body in Engine.live.Where(g => g.activeInHierarchy && !g.destroyed).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
                    body.Move(dt / Substeps);
                List<SphereCollider> spheres = Spheres(-1);
                List<BoxCollider> boxes = Colliders<BoxCollider>(-1);
                HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
                for (int i = 0; i < spheres.Count; i++)
                {
                    SphereCollider a = spheres[i];
                    for (int j = i + 1; j < spheres.Count; j++)
                    {
                        SphereCollider b = spheres[j];
                        if (a.gameObject == b.gameObject || (!a.attachedRigidbody && !b.attachedRigidbody)) continue;
                        if (Vector3.Distance(a.transform.position, b.transform.position) >= a.worldRadius + b.worldRadius - 1e-4f) continue;
                        now.Add((a, b));
                        if (!touching.Contains((a, b))) Touch(a, b, b.transform.position - a.transform.position);
                    }
                    if (!a.attachedRigidbody) continue;
                    foreach (BoxCollider box in boxes)
                    {
                        Vector3 toBox = box.Closest(a.transform.position) - a.transform.position;
                        if (toBox.magnitude >= a.worldRadius - 1e-4f) continue;
                        now.Add((a, box));
                        if (!touching.Contains((a, box))) Touch(a, box, toBox);
                    }
                }
                touching = now;
            }
        }

        /// <summary>Sends the messages of a new contact; solid colliders bounce along n, from a towards b.</summary>
        static void Touch(Collider a, Collider b, Vector3 n)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.SendToObject(a.gameObject, "OnTriggerEnter", b);
                Engine.SendToObject(b.gameObject, "OnTriggerEnter", a);
                return;
            }
            Bounce(a.attachedRigidbody, b.attachedRigidbody, n.normalized);
            Engine.SendToObject(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
            // Only the entering messages are sent here: Unity also sends the Stay and Exit
            // messages, which this stub never raises.
            Engine.SendToObject(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
        }

        static void Bounce(Rigidbody a, Rigidbody b, Vector3 n)
        {
            bool wallA = !a || a.frozen, wallB = !b || b.frozen;
            float va = wallA ? 0 : Vector3.Dot(a.velocity, n), vb = wallB ? 0 : Vector3.Dot(b.velocity, n);
            if (va - vb <= 0 || (wallA && wallB)) return;
            if (wallB) { a.velocity -= 2 * va * n; return; }
            if (wallA) { b.velocity -= 2 * vb * n; return; }
            float ma = a.mass, mb = b.mass;
            a.velocity += (((ma - mb) * va + 2 * mb * vb) / (ma + mb) - va) * n;
            b.velocity += (((mb - ma) * vb + 2 * ma * va) / (ma + mb) - vb) * n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            // Only sphere colliders are found here, while Unity also returns boxes and other
            // shapes.
            return Spheres(layerMask).Where(c => Vector3.Distance(c.transform.position, position) < radius + c.worldRadius).ToArray();
        }

        /// <summary>Sweeps a sphere along direction; colliders it overlaps at the start are not hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = float.MaxValue;
            // Boxes are never hit here, unlike Unity's sweep, which tests every collider type.
            foreach (SphereCollider c in Spheres(layerMask))
            {
                Vector3 m = origin - c.transform.position;
                float reach = radius + c.worldRadius, b = Vector3.Dot(m, d), disc = b * b - (m.sqrMagnitude - reach * reach);
                if (m.magnitude < reach || disc < 0) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0 || t > maxDistance || t >= best) continue;
                best = t;
                Vector3 centre = origin + d * t;
                hitInfo = new RaycastHit { distance = t, collider = c, point = centre + (c.transform.position - centre).normalized * radius };
            }
            return hitInfo.collider != null;
        }

        internal static void Reset() { touching.Clear(); }
    }
}
