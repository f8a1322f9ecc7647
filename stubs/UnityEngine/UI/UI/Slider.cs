// Stand-in for the Unity engine: UnityEngine.UI.Slider (value kept within min..max; a change raises onValueChanged).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private RectTransform m_FillRect;

        [SerializeField]
        private float m_MinValue = 0f;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private bool m_WholeNumbers = false;

        [SerializeField]
        protected float m_Value;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect
        {
            get { return m_FillRect; }
            set { m_FillRect = value; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    Set(m_Value);
                }
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value);
                }
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers != value)
                {
                    m_WholeNumbers = value;
                    Set(m_Value);
                }
            }
        }

        public virtual float value
        {
            get
            {
                if (wholeNumbers)
                {
                    return (float)Math.Round(m_Value, MidpointRounding.ToEven);
                }
                return m_Value;
            }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private static float Clamp01(float value)
        {
            return Math.Max(0f, Math.Min(1f, value));
        }

        private float ClampValue(float input)
        {
            float newValue = Math.Max(minValue, Math.Min(maxValue, input));
            if (wholeNumbers)
            {
                newValue = (float)Math.Round(newValue, MidpointRounding.ToEven);
            }
            return newValue;
        }

        protected virtual void Set(float input)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
            {
                return;
            }

            // Unlike Unity, which also moves the fill and handle rects to the new value here, this
            // stub only stores the value and raises the event, so fillRect is never resized.
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
