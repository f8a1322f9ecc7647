// Stand-in for the Android native plug-in: AndroidNativeUtility.OpenSettingsPage; there is no system settings page here.
using UnityEngine;

public class AndroidNativeUtility
{
    public static void OpenSettingsPage(string action)
    {
        Debug.Log("[AndroidNativeUtility] settings page " + action + " (not shown)");
    }
}
