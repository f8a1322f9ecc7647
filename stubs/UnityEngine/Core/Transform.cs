// Stand-in for the Unity engine: Transform, a real parent/child tree with local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// World position, rotation and scale are recomputed on every read by walking up the parent
    /// chain from the local values, so each read costs one step per ancestor. Moving or reparenting
    /// a transform changes only its own fields and its parent's child list.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        // ---- Local and world values ----

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_Parent != null ? m_Parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        /// <summary>The product of the scales up the tree (rotation skew ignored, as Unity's approximation).</summary>
        public Vector3 lossyScale
        {
            get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        // ---- Conversions ----

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 result = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent != null ? m_Parent.TransformPoint(result) : result;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 local = m_Parent != null ? m_Parent.InverseTransformPoint(position) : position;
            return DivideByScale(Quaternion.Inverse(m_LocalRotation) * (local - localPosition), m_LocalScale);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        internal static Vector3 DivideByScale(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x != 0f ? v.x / scale.x : 0f, scale.y != 0f ? v.y / scale.y : 0f, scale.z != 0f ? v.z / scale.z : 0f);
        }

        // ---- Movement ----

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Rotate(Vector3 eulerAngles)
        {
            Rotate(eulerAngles, Space.Self);
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion euler = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
            {
                m_LocalRotation = m_LocalRotation * euler;
            }
            else
            {
                rotation = euler * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Vector3 worldAxis = relativeTo == Space.Self ? TransformDirection(axis) : axis;
            rotation = Quaternion.AngleAxis(angle, worldAxis) * rotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        // ---- Hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves under the new parent; with worldPositionStays the world pose is kept.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
            {
                return;
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("SetParent: '" + name + "' can't become a child of its own descendant '" + parent.name + "'.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = m_GameObject.activeInHierarchy;

            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_LocalScale = parent != null ? DivideByScale(worldScale, parent.lossyScale) : worldScale;
            }
            if (m_GameObject.activeInHierarchy != wasActive)
            {
                World.RefreshTree(m_GameObject);
            }
        }

        public Transform root
        {
            get { return m_Parent != null ? m_Parent.root : this; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        /// <summary>A child by name or by path ("a/b/c"); inactive children are found too.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetSiblingIndex(int index)
        {
            // A transform with no parent is left where it is, while Unity reorders the scene's
            // root objects.
            if (m_Parent == null)
            {
                return;
            }
            List<Transform> siblings = m_Parent.m_Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        /// <summary>Walks the children by index, as Unity's enumerator does.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }
    }
}
