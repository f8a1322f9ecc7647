using UnityEngine.UI;

/// <summary>
/// On/off switch of the settings pages: a toggle drawn as a sliding switch.
/// </summary>
public class SwitchToggle : Toggle
{
}
