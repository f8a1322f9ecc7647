// Stand-in for the Unity engine: UnityEngine.UI.InputField (text shown in its Text; EndEdit stands in for typing).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected Text m_TextComponent;

        [SerializeField]
        protected Graphic m_Placeholder;

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private bool m_AllowInput;

        public Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; }
        }

        /// <summary>
        /// Setting it by code shows it in textComponent and raises onValueChanged when it
        /// changes, as Unity does; onEndEdit is not raised.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (m_Text == value)
                {
                    return;
                }

                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        /// <summary>Focuses the field (Unity does it on the next frame; here at once).</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_AllowInput = true;
        }

        /// <summary>Ends editing of a focused field and raises onEndEdit with its text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        /// <summary>
        /// Stand-in hook for a person editing the field: focuses it, replaces its text with value
        /// (raising onValueChanged if it differs) and ends editing (raising onEndEdit). Does
        /// nothing when the field is inactive or not interactable.
        /// </summary>
        public void EndEdit(string value)
        {
            ActivateInputField();
            if (!m_AllowInput)
            {
                return;
            }
            text = value;
            DeactivateInputField();
        }
    }
}
