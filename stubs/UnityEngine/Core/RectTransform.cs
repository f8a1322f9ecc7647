// Stand-in for the Unity engine: RectTransform (anchors, pivot, size; the rect is worked out from the parent's rect).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition = Vector2.zero;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        /// <summary>The pivot's position relative to the anchors' reference point.</summary>
        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y);
                m_LocalPosition.z = value.z;
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>The rectangle in local space, with the pivot at the origin.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // The parent's rect: another RectTransform's, the screen for a root, nothing under a plain Transform.
        private Rect ParentRect()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            if (parentRect != null)
            {
                return parentRect.rect;
            }
            return m_Parent == null ? new Rect(0f, 0f, Screen.width, Screen.height) : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 Size()
        {
            return Vector2.Scale(ParentRect().size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
        }

        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            Vector2 anchorMinPoint = parentRect.min + Vector2.Scale(parentRect.size, m_AnchorMin);
            Vector2 anchorMaxPoint = parentRect.min + Vector2.Scale(parentRect.size, m_AnchorMax);
            return anchorMinPoint + Vector2.Scale(anchorMaxPoint - anchorMinPoint, m_Pivot);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 local = AnchorReference() + m_AnchoredPosition;
            return new Vector3(local.x, local.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
            m_LocalPosition.z = value.z;
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = m_SizeDelta;
            delta[i] = size - ParentRect().size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = delta;
        }
    }
}
