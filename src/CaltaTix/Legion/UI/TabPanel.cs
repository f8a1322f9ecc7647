namespace CaltaTix.Legion.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A row of tabs, each a toggle in the row and the page it opens; one page is open at a time.
    /// Tabs are addressed by their index in the row; hiding a tab hides its toggle.
    /// </summary>
    public class TabPanel : MonoBehaviour
    {
        [Serializable]
        public class Tab
        {
            public Toggle Toggle;
            public GameObject Page;
        }

        [SerializeField]
        private Tab[] _tabs = new Tab[0];

        /// <summary>
        /// -1 while no tab is open.
        /// </summary>
        private int _activeTab = -1;

        private void Awake()
        {
            for (int i = 0; i < _tabs.Length; i++)
            {
                int index = i;
                _tabs[i].Toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn && index != _activeTab)
                    {
                        OpenTab(index);
                    }
                });
            }
        }

        public int GetActiveTab()
        {
            return _activeTab;
        }

        public bool IsTabVisible(int index)
        {
            return IsTab(index) && _tabs[index].Toggle.gameObject.activeSelf;
        }

        public void SetVisibleTab(int index, bool visible)
        {
            if (!IsTab(index))
            {
                return;
            }
            _tabs[index].Toggle.gameObject.SetActive(visible);
            if (!visible && index == _activeTab)
            {
                _tabs[index].Page.SetActive(false);
                _activeTab = -1;
            }
        }

        public void OpenTab(int index)
        {
            if (!IsTab(index))
            {
                return;
            }
            _activeTab = index;
            // The new toggle goes on first, so a toggle group never sees all its toggles off.
            _tabs[index].Toggle.isOn = true;
            for (int i = 0; i < _tabs.Length; i++)
            {
                _tabs[i].Page.SetActive(i == index);
                if (i != index)
                {
                    _tabs[i].Toggle.isOn = false;
                }
            }
        }

        private bool IsTab(int index)
        {
            return index >= 0 && index < _tabs.Length;
        }
    }
}
