// Stand-in for Unity's physics: a Rigidbody moves by its velocity, gravity and forces each fixed step; nothing detects
// contacts (a test delivers them with Host.SendEvent and a Collision); Physics.Raycast meets the colliders, each taken
// as a ball round its position.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1 }
    public enum CollisionDetectionMode { Discrete = 0, ContinuousDynamic = 2 }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Colliders keep no shape here: each is a ball of this radius round its position (a fighter's head, body and
        // leg are 3 to 4 apart).
        const float k_ColliderRadius = 1.5f;

        // The nearest active collider on the mask's layers whose ball the ray passes through within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 ray = direction.normalized;
            float nearest = maxDistance;
            foreach (GameObject root in Host.Roots())
                foreach (Collider c in root.GetComponentsInChildren<Collider>())
                {
                    Vector3 to = c.transform.position - origin;
                    float along = Vector3.Dot(to, ray);
                    if ((layerMask & 1 << c.gameObject.layer) == 0 || along < 0f || along > nearest) continue;
                    if ((to - ray * along).magnitude > k_ColliderRadius) continue;
                    nearest = along;
                    hitInfo.m_Collider = c;
                }
            return hitInfo.m_Collider != null;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the game's own layers (8-15) are used by number.
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
    }

    public class Collider : Component
    {
        // A trigger reports OnTriggerEnter instead of a collision.
        public bool isTrigger;
    }

    public struct ContactPoint
    {
        Vector3 m_Point;
        Collider m_ThisCollider;

        public ContactPoint(Vector3 point, Collider thisCollider)
        {
            m_Point = point;
            m_ThisCollider = thisCollider;
        }

        public Vector3 point { get { return m_Point; } }
        public Collider thisCollider { get { return m_ThisCollider; } }
    }

    // A contact with another object's collider, as a test delivers it.
    public class Collision
    {
        readonly Collider m_Collider;
        readonly ContactPoint[] m_Contacts;

        public Collision(Collider collider, params ContactPoint[] contacts)
        {
            m_Collider = collider;
            m_Contacts = contacts;
        }

        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }

    public class Rigidbody : Component
    {
        // Unity's default cap on spin (maxAngularVelocity), in radians per second.
        const float MaxAngularVelocity = 7f;
        static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();

        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public CollisionDetectionMode collisionDetectionMode;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;
        // Forces and impulses added since the last step, applied by the next one.
        [NonSerialized] Vector3 m_Force, m_Impulse, m_Torque, m_TorqueImpulse;

        static Rigidbody() { Host.s_PhysicsStep += Step; }

        internal Rigidbody() { s_Bodies.Add(this); }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) m_Impulse += force;
            else m_Force += force;
        }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) m_TorqueImpulse += torque;
            else m_Torque += torque;
        }

        // Once a frame, after FixedUpdate: each live, active, non-kinematic body integrates over the frame's step.
        static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody body in s_Bodies.ToArray())
            {
                GameObject go = body.m_GameObject;
                if (body.m_Destroyed || go != null && go.transform.root.gameObject.m_IsAsset)
                {
                    s_Bodies.Remove(body);
                    continue;
                }
                if (go == null || !go.activeInHierarchy) continue;
                if (body.isKinematic) body.ClearForces();
                else body.Integrate(dt);
            }
        }

        void Integrate(float dt)
        {
            // Mass is also taken as the moment of inertia: there is no shape to give a tensor.
            float m = mass > 0f ? mass : 1f;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += m_Force / m * dt + m_Impulse / m;
            angularVelocity += m_Torque / m * dt + m_TorqueImpulse / m;
            if (angularVelocity.magnitude > MaxAngularVelocity) angularVelocity = angularVelocity.normalized * MaxAngularVelocity;
            ClearForces();
            Transform t = transform;
            t.position += velocity * dt;
            float spin = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (spin > 0f) t.rotation = Quaternion.AngleAxis(spin, angularVelocity) * t.rotation;
        }

        void ClearForces() { m_Force = m_Impulse = m_Torque = m_TorqueImpulse = Vector3.zero; }
    }
}
