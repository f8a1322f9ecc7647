// Stand-in for the Unity engine: Ray and RaycastHit with Unity's API shape.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public override string ToString()
        {
            return "Origin: " + m_Origin + ", Dir: " + m_Direction;
        }
    }

    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        /// <summary>
        /// This is always zero in this stub, whereas Unity computes it from the hit mesh's lightmap
        /// UVs.
        /// </summary>
        public Vector2 lightmapCoord { get { return Vector2.zero; } }

        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }
    }
}
