// Stand-in for the Unity engine: colliders as axis-aligned boxes from their transform (plain physics, see Physics.cs).
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        CollidedSides = 1,
        Above = 2,
        CollidedAbove = 2,
        Below = 4,
        CollidedBelow = 4
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The collider's box in its own space, before the transform.
        internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.one;
        }

        // The local box moved to the transform's position, its centre and size scaled by lossyScale.
        public Bounds bounds
        {
            // Rotation is not applied to the size, so a turned box keeps its unrotated extent;
            // Unity's bounds enclose the rotated shape.
            get
            {
                Vector3 center;
                Vector3 size;
                GetLocalBox(out center, out size);
                Vector3 scale = transform.lossyScale;
                Vector3 worldSize = Vector3.Scale(size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(center), worldSize);
            }
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_Size = Vector3.one;

        public Vector3 center { get; set; }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override void GetLocalBox(out Vector3 localCenter, out Vector3 localSize)
        {
            localCenter = center;
            localSize = m_Size;
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    // Move moves the transform by the motion (never down: the controller is always on the ground) and
    // sends the trigger messages of the trigger colliders it enters and leaves.
    public class CharacterController : Collider
    {
        private float m_Radius = 0.5f;
        private float m_Height = 2f;

        public CharacterController()
        {
            slopeLimit = 45f;
            stepOffset = 0.3f;
            skinWidth = 0.08f;
            minMoveDistance = 0.001f;
            detectCollisions = true;
        }

        public Vector3 center { get; set; }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public float slopeLimit { get; set; }
        public float stepOffset { get; set; }
        public float skinWidth { get; set; }
        public float minMoveDistance { get; set; }
        public bool detectCollisions { get; set; }
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get { return true; } }
        public CollisionFlags collisionFlags { get; private set; }

        internal override void GetLocalBox(out Vector3 localCenter, out Vector3 localSize)
        {
            localCenter = center;
            localSize = new Vector3(2f * m_Radius, Math.Max(m_Height, 2f * m_Radius), 2f * m_Radius);
        }

        public CollisionFlags Move(Vector3 motion)
        {
            // The ground holds the controller: a downward motion stops there.
            if (motion.y < 0f)
            {
                motion.y = 0f;
            }
            // Passes through solid colliders and reports Below whatever happens; Unity stops the
            // controller at them and reports the sides actually touched.
            transform.position += motion;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? motion / dt : Vector3.zero;
            collisionFlags = CollisionFlags.Below;
            UpdateTriggers();
            return collisionFlags;
        }

        // The trigger colliders the controller's box is in: entering one sends OnTriggerEnter, leaving
        // one OnTriggerExit, to both objects.
        private readonly System.Collections.Generic.List<Collider> m_Triggers = new System.Collections.Generic.List<Collider>();

        private void UpdateTriggers()
        {
            Bounds box = bounds;
            foreach (Collider other in Object.FindObjectsOfType<Collider>())
            {
                if (other == this || !other.isTrigger || !other.enabled || m_Triggers.Contains(other) || !box.Intersects(other.bounds))
                {
                    continue;
                }
                m_Triggers.Add(other);
                gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                other.gameObject.SendMessage("OnTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
            }
            foreach (Collider other in m_Triggers.ToArray())
            {
                if (other != null && other.enabled && other.gameObject.activeInHierarchy && box.Intersects(other.bounds))
                {
                    continue;
                }
                m_Triggers.Remove(other);
                if (other != null)
                {
                    gameObject.SendMessage("OnTriggerExit", other, SendMessageOptions.DontRequireReceiver);
                    other.gameObject.SendMessage("OnTriggerExit", this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public bool SimpleMove(Vector3 speed)
        {
            // Upward speed still moves the controller here, and no gravity is added; Unity ignores
            // the y speed and applies gravity.
            Move(speed * Time.deltaTime);
            velocity = speed;
            return true;
        }
    }
}
