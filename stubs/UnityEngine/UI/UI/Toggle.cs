// Stand-in for the Unity engine: UnityEngine.UI.Toggle (isOn raises onValueChanged when it changes; groups keep one on).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private ToggleGroup m_Group;

        [SerializeField]
        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            ToggleGroup oldGroup = m_Group;

            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }

            if (setMemberValue)
            {
                m_Group = newGroup;
            }

            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
            }

            if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
            {
                newGroup.NotifyToggleOn(this);
            }
        }

        // As Unity: turning off the only toggle that is on in a group that does not allow
        // switching off leaves it on, and the event is still raised.
        private void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }

            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }

            // Unlike Unity, which also fades the checkmark graphic in or out at this point, this
            // stub has no graphic and only raises the event.
            onValueChanged.Invoke(m_IsOn);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }
}
