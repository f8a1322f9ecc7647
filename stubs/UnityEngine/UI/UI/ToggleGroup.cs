// Stand-in for the Unity engine: UnityEngine.UI.ToggleGroup (keeps at most one of its toggles on).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity turns a toggle on if none is on and switch-off is disallowed; this stub never does.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;

        // Filled by the toggles themselves when they are enabled; not serialized.
        [NonSerialized]
        private List<Toggle> m_Toggles;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        private List<Toggle> Toggles
        {
            get
            {
                if (m_Toggles == null)
                {
                    m_Toggles = new List<Toggle>();
                }
                return m_Toggles;
            }
        }

        private void ValidateToggleIsInGroup(Toggle toggle)
        {
            if (toggle == null || !Toggles.Contains(toggle))
            {
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
            }
        }

        public void NotifyToggleOn(Toggle toggle)
        {
            ValidateToggleIsInGroup(toggle);

            foreach (Toggle other in Toggles.ToArray())
            {
                if (other == toggle)
                {
                    continue;
                }
                other.isOn = false;
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            Toggles.Remove(toggle);
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle))
            {
                Toggles.Add(toggle);
            }
        }

        public bool AnyTogglesOn()
        {
            return Toggles.Find(x => x.isOn) != null;
        }
    }
}
