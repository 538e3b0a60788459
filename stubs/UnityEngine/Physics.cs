// Stand-in for the Unity engine's physics (UnityEngine: Rigidbody, colliders, joints, casts), written
// so that this project's scripts build and run outside the engine. Not Unity's code. Bodies integrate
// velocity and gravity each fixed step; casts test sphere, box and capsule colliders; contacts are not
// simulated: the host delivers trigger and collision messages with what it builds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public enum ConfigurableJointMotion
    {
        Locked = 0,
        Limited = 1,
        Free = 2,
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the game's own.
        private static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Interactable", "Environment", "AgentBody" };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_names, layerName);
        }
    }

    // An axis-aligned box; the host lays walkable ground with it.
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : collider != null ? collider.transform : null;
            }
        }
    }

    // Built by the host to deliver OnCollisionEnter: the collider that was hit and the speed of the
    // meeting.
    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }

        public Rigidbody rigidbody
        {
            get { return collider.attachedRigidbody; }
        }

        public Transform transform
        {
            get { return rigidbody != null ? rigidbody.transform : collider.transform; }
        }
    }

    public class Rigidbody : Component
    {
        private Vector3 m_pendingVelocity;
        private Vector3 m_pendingAngular;
        private float m_maxAngularVelocity = 7f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 centerOfMass { get; set; }

        public float maxAngularVelocity
        {
            get { return m_maxAngularVelocity; }
            set { m_maxAngularVelocity = Math.Max(0f, value); }
        }

        private Vector3 Change(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        // Forces act at the next physics step, as in Unity.
        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            m_pendingVelocity += Change(force, mode);
        }

        public void AddRelativeForce(Vector3 force)
        {
            AddForce(transform.TransformDirection(force), ForceMode.Force);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        // The body is treated as a solid whose inertia about every axis is its mass.
        internal void AddTorque(Vector3 torque, ForceMode mode)
        {
            m_pendingAngular += Change(torque, mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForceAtPosition(force, position, ForceMode.Force);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), force), mode);
        }

        // Pushes away from the point, fading to nothing at the radius (no fade for radius 0).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.TransformPoint(centerOfMass) - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            float fade = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce((distance > 0f ? away / distance : Vector3.up) * explosionForce * fade, ForceMode.Force);
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                m_pendingVelocity = Vector3.zero;
                m_pendingAngular = Vector3.zero;
                return;
            }
            velocity += m_pendingVelocity + (useGravity ? Physics.gravity * dt : Vector3.zero);
            angularVelocity += m_pendingAngular;
            m_pendingVelocity = Vector3.zero;
            m_pendingAngular = Vector3.zero;
            if (angularVelocity.magnitude > m_maxAngularVelocity)
                angularVelocity = angularVelocity.normalized * m_maxAngularVelocity;
            transform.position += velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
                transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // Set by the host on a trigger volume; casts that ignore triggers skip it.
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        // The first entry of a ray into the collider, by distance along the ray.
        internal virtual bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal virtual Vector3 ClosestPoint(Vector3 point)
        {
            return transform.position;
        }

        internal static bool CastSphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 m = origin - center;
            float b = Vector3.Dot(m, dir);
            float c = m.sqrMagnitude - radius * radius;
            if (c <= 0f)
                return false;
            float disc = b * b - c;
            if (b > 0f || disc < 0f)
                return false;
            distance = -b - (float)Math.Sqrt(disc);
            normal = (origin + dir * distance - center).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            return CastSphere(origin, dir, transform.TransformPoint(center), WorldRadius + inflate, out distance, out normal);
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = point - c;
            return d.magnitude <= WorldRadius ? point : c + d.normalized * WorldRadius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        private Vector3 Half(float inflate)
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Math.Abs(size.x * s.x) / 2f + inflate, Math.Abs(size.y * s.y) / 2f + inflate, Math.Abs(size.z * s.z) / 2f + inflate);
        }

        // Works in the box's own axes, at world scale.
        internal override bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (origin - transform.TransformPoint(center));
            Vector3 d = inv * dir;
            Vector3 h = Half(inflate);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { h.x, h.y, h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-9f)
                {
                    if (oo[i] < -hh[i] || oo[i] > hh[i])
                        return false;
                    continue;
                }
                float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Math.Min(exit, t2);
            }
            if (axis < 0 || enter > exit || enter < 0f)
                return false;
            distance = enter;
            Vector3 n = Vector3.zero;
            float sign = dd[axis] > 0f ? -1f : 1f;
            if (axis == 0) n.x = sign;
            else if (axis == 1) n.y = sign;
            else n.z = sign;
            normal = transform.rotation * n;
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 p = Quaternion.Inverse(transform.rotation) * (point - c);
            Vector3 h = Half(0f);
            p = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
            return c + transform.rotation * p;
        }
    }

    // Along its local y axis, as Unity's default capsule direction.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        private void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float half = Math.Max(0f, Math.Abs(height * s.y) / 2f - r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 up = transform.up;
            a = c - up * half;
            b = c + up * half;
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            r += inflate;
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if ((ClosestOnSegment(a, b, origin) - origin).magnitude <= r)
                return false;
            // The stub approximates the capsule with 65 spheres spaced along its segment and keeps
            // the nearest hit. Because those spheres lie inside the capsule, a ray can enter a
            // little later here than on Unity's exact capsule.
            for (int i = 0; i <= 64; i++)
            {
                Vector3 p = Vector3.Lerp(a, b, i / 64f);
                if (CastSphere(origin, dir, p, r, out float d, out Vector3 n) && d < distance)
                {
                    distance = d;
                    normal = (origin + dir * d - ClosestOnSegment(a, b, origin + dir * d)).normalized;
                }
            }
            return !float.IsPositiveInfinity(distance);
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 c = ClosestOnSegment(a, b, point);
            Vector3 d = point - c;
            return d.magnitude <= r ? point : c + d.normalized * r;
        }

        private static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            return len == 0f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }
    }

    // Joints hold their settings; the stand-in does not solve them.
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public class FixedJoint : Joint
    {
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public class HingeJoint : Joint
    {
        public JointLimits limits { get; set; }
        public bool useLimits { get; set; }
        public JointSpring spring { get; set; }
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 2f;
        public float damper { get; set; } = 0.2f;
        public float maxDistance { get; set; }
        public float tolerance { get; set; } = 0.025f;
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly HashSet<KeyValuePair<Collider, Collider>> s_ignored = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// Fixed at (0, -9.81, 0) with no setter in this stub, whereas Unity's Physics.gravity can
        /// be assigned; that value is Unity's default.
        /// </summary>
        public static Vector3 gravity
        {
            get { return new Vector3(0f, -9.81f, 0f); }
        }

        internal static void Reset()
        {
            s_ignored.Clear();
        }

        /// <summary>
        /// Internal here, unlike Unity's public Physics.Simulate, and it only integrates live
        /// bodies: it resolves no contacts and sends no collision or trigger messages.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Host.Live<Rigidbody>())
                rb.Integrate(dt);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(collider1, collider2);
            if (ignore)
                s_ignored.Add(pair);
            else
                s_ignored.Remove(pair);
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return s_ignored.Contains(new KeyValuePair<Collider, Collider>(collider1, collider2)) || s_ignored.Contains(new KeyValuePair<Collider, Collider>(collider2, collider1));
        }

        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Host.Live<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore))
                    found.Add(c);
            return found;
        }

        private static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool hit = false;
            if (dir.sqrMagnitude == 0f)
                return false;
            foreach (Collider c in Candidates(layerMask, q))
            {
                if (c.Cast(origin, dir, radius, out float d, out Vector3 n) && d <= best)
                {
                    best = d;
                    hit = true;
                    hitInfo = new RaycastHit { point = origin + dir * d - n * radius, normal = n, distance = d, collider = c };
                }
            }
            return hit;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(start, end - start, 0f, out RaycastHit hit, (end - start).magnitude, layerMask, queryTriggerInteraction);
        }

        // The capsule sweeps from its middle; a collider it touches along the way is hit.
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            // This stub casts nine spheres from evenly spaced points between point1 and point2 and
            // reports a hit if any sphere hits, whereas Unity sweeps the exact capsule shape.
            for (int i = 0; i <= 8; i++)
                if (Cast(Vector3.Lerp(point1, point2, i / 8f), direction, radius, out RaycastHit hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal))
                    return true;
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, QueryTriggerInteraction.UseGlobal))
                if ((c.ClosestPoint(position) - position).magnitude <= radius)
                    found.Add(c);
            return found.ToArray();
        }
    }
}
