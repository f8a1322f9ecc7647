/*
 * Serializable description of one UI panel whose IsEnabled setter drives the panel GameObject's
 * active state. Enabling restarts its TweenAlpha_StandartGUI fade if one is present. It then
 * switches the object off again when any panel listed in InteractiveHideOnPanelOpened, looked up
 * through UIBattleInterface, is enabled. Panels marked DontHide ignore attempts to disable them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CaltaTix.Legion.UI
{
    [System.Serializable]
    public class InterfacePanel
    {
        public string PanelID;
        public GameObject PanelGameObject;
        public bool DontHide;
        public List<string> InteractiveHideOnPanelOpened;

        private TweenAlpha_StandartGUI tweenAlpha;
        private bool tweenAlphaCkecked = false;
        protected bool isEnabled;

        /// <summary>
        /// Once a lookup has run, later calls return the cached result, even null, without
        /// searching the GameObject again.
        /// </summary>
        public TweenAlpha_StandartGUI TweenAlpha
        {
            get
            {
                if (tweenAlphaCkecked)
                {
                    return tweenAlpha;
                }

                if (tweenAlpha == null)
                {
                    tweenAlpha = PanelGameObject.GetComponent<TweenAlpha_StandartGUI>();
                    tweenAlphaCkecked = true;
                }
                return tweenAlpha;
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (DontHide && value == false)
                {
                    //// locker panels can't be hidden
                    return;
                }

                // The flag is stored even when PanelGameObject is null, in which case nothing is
                // shown or hidden.
                isEnabled = value;
                if (PanelGameObject != null)
                {
                    PanelGameObject.gameObject.SetActive(isEnabled);

                    if (isEnabled)
                    {
                        if (TweenAlpha != null)
                            TweenAlpha.Reset();

                        if (InteractiveHideOnPanelOpened.Count > 0)
                        {
                            foreach (string panelId in InteractiveHideOnPanelOpened)
                            {
                                InterfacePanel panel = UIBattleInterface.instance.GetPanel(panelId);
                                // Only the GameObject is deactivated here. isEnabled stays true,
                                // so IsEnabled still reports the panel as open.
                                if (panel.IsEnabled)
                                {
                                    PanelGameObject.gameObject.SetActive(false);
                                }
                            }                            
                        }
                    }
                }
            }
        }

        public void StatePanel(bool enabled)
        {
            IsEnabled = enabled;
        }
    }
}
