// Stand-in for the Unity engine: Rigidbody, Collision and ContactPoint; state holders, no forces are simulated.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2
    }

    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            mass = 1f;
            angularDrag = 0.05f;
            useGravity = true;
            detectCollisions = true;
            maxAngularVelocity = 7f;
        }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; }
        public float mass { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; }
        public float maxAngularVelocity { get; set; }
        public bool detectCollisions { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Sleep and the force methods have empty bodies, so velocity and position never change
        /// through them; in Unity forces accelerate the body on the next physics step and Sleep
        /// stops it from being simulated until woken.
        /// </summary>
        public void Sleep() { }

        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddRelativeForce(Vector3 force) { }
        public void AddRelativeTorque(float x, float y, float z) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
            this.separation = separation;
        }

        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }
        public Collider thisCollider { get; private set; }
        public Collider otherCollider { get; private set; }
        public float separation { get; private set; }
    }

    public class Collision
    {
        private ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collision()
        {
        }

        internal Collision(Collider collider, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public ContactPoint[] contacts { get { return m_Contacts; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }
}
