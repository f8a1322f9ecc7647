// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect (holds its normalized scroll position, kept within 0..1; no layout).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        // The top left, where a list starts.
        private float m_HorizontalPosition = 0f;
        private float m_VerticalPosition = 1f;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(m_HorizontalPosition, m_VerticalPosition); }
            set { SetNormalizedPosition(value.x, value.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalPosition; }
            set { SetNormalizedPosition(m_HorizontalPosition, value); }
        }

        private void SetNormalizedPosition(float horizontal, float vertical)
        {
            // Clamped and stored here; Unity moves the content instead, and its read-back position
            // can leave 0..1 under elastic scrolling.
            horizontal = Math.Max(0f, Math.Min(1f, horizontal));
            vertical = Math.Max(0f, Math.Min(1f, vertical));
            if (horizontal == m_HorizontalPosition && vertical == m_VerticalPosition)
            {
                return;
            }

            m_HorizontalPosition = horizontal;
            m_VerticalPosition = vertical;
            // Raised at once; Unity raises it from LateUpdate.
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}
