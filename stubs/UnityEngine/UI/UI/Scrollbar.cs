// Stand-in for the Unity engine: UnityEngine.UI.Scrollbar (value kept within 0..1; a change raises onValueChanged).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private float m_Size = 0.2f;

        [SerializeField]
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        public float size
        {
            get { return m_Size; }
            set { m_Size = Math.Max(0f, Math.Min(1f, value)); }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private void Set(float input)
        {
            // No step rounding here; Unity rounds value to its numberOfSteps when that is more
            // than one.
            float newValue = Math.Max(0f, Math.Min(1f, input));
            if (m_Value == newValue)
            {
                return;
            }

            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
