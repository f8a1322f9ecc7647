/*
 * On Start, replaces the text of the Text component on this object with the localized string for
 * LocalizeKey; an empty key leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceLocalize : MonoBehaviour
{
    [Header("Use Localization key ")]
    public string LocalizeKey = string.Empty;

    void Start()
    {
        if (string.IsNullOrEmpty(LocalizeKey))
        {
            return;
        }
        GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get(LocalizeKey);
    }
}
