/*
 * A serializable description of one menu panel and the extra panels that open with it.
 * IgnoreHidding protects the panel from state changes unless they are forced.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class MainMenuUiPanel
{
    public GameObject Panel;

    [Header("Panels will be showed with this panel")]
    public List<GameObject> AdditionPanels;

    /// <summary>
    /// When set, PanelState changes nothing unless force is true.
    /// </summary>
    public bool IgnoreHidding;

    public void PanelState(bool state, bool force = false)
    {
        if (!IgnoreHidding || force)
        {
            CaltaTix.Legion.GameObjectUtils.SetActiveFast(Panel.gameObject, state);

            // Additional panels are only switched on here; closing the main panel leaves them as
            // they are.
            if (state)
            {
                foreach (var panel in AdditionPanels)
                {
                    CaltaTix.Legion.GameObjectUtils.SetActiveFast(panel.gameObject, state);
                }
            }
        }
    }

    public void OpenPanel(bool force = false)
    {
        PanelState(true, force);
    }

    public void ClosePanel(bool force = false)
    {
        PanelState(false, force);
    }

    /// <summary>
    /// The panel's id is its GameObject name, so renaming it changes the id.
    /// </summary>
    public string GetPanelId()
    {
        return Panel.name;
    }

    public bool GetPanelState()
    {
        return Panel.activeSelf;
    }
}
