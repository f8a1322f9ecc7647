// Stand-in for the Android native plug-in: AndroidNotificationManager; a toast is written to the console.
using UnityEngine;

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    public void ShowToastNotification(string text)
    {
        Debug.Log("[Toast] " + text);
    }
}
