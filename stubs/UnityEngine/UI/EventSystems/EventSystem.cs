// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem (the current selection; no pointer input).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>
        /// The first enabled EventSystem. A scene that has none gets one made here on first use,
        /// standing in for the EventSystem object that every UI scene carries.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (s_EventSystems.Count == 0)
                {
                    new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
            set
            {
                int index = s_EventSystems.IndexOf(value);
                if (index >= 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Sends OnDeselect to the old selection and OnSelect to the new one, as Unity does.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }

            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }

            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        // Input is a device with no touches and no mouse over anything.
        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
