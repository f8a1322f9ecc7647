/*
 * A base class for menu panels that gives a cached link to the menu controller and a ReturnBack
 * hook.
 */
using CaltaTix.Legion;

using UnityEngine;

public class MainMenuUiPanelBase : LegionBehaviour
{
    private MainMenuUiBehaviour _manuController;

    public MainMenuUiBehaviour MainMenuUi
    {
        get
        {
            // The lookup is cached and repeated only while the result is null.
            if (_manuController == null)
            {
                _manuController = FindObjectOfType<MainMenuUiBehaviour>();
            }

            return _manuController;
        }
    }
    
    /// <summary>
    /// Does nothing by default; the multiplayer panel's override calls it first.
    /// </summary>
    public virtual void ReturnBack()
    {
        //Return action
    }
}
