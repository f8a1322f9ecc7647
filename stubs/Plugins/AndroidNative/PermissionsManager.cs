// Stand-in for the Android native plug-in: PermissionsManager, permissions granted unless AndroidPermissionsStandIn.Grant is false.
using System;
using System.Collections.Generic;

public class PermissionsManager : SA_Singleton<PermissionsManager>
{
    public static event Action<AN_GrantPermissionsResult> ActionPermissionsRequestCompleted;

    public static bool IsPermissionGranted(AN_ManifestPermission permission)
    {
        return AndroidPermissionsStandIn.Grant;
    }

    public static bool IsRequestPermissionRationale(AN_ManifestPermission permission)
    {
        return !AndroidPermissionsStandIn.Grant && AndroidPermissionsStandIn.AskAgain;
    }

    /// <summary>
    /// Answers at once through ActionPermissionsRequestCompleted, every permission granted or
    /// every one denied as AndroidPermissionsStandIn.Grant says.
    /// </summary>
    public void RequestPermissions(AN_ManifestPermission[] permissions)
    {
        AN_PermissionState state = AndroidPermissionsStandIn.Grant ? AN_PermissionState.GRANTED : AN_PermissionState.PERMISSION_DENIED;
        var states = new Dictionary<AN_ManifestPermission, AN_PermissionState>();
        foreach (AN_ManifestPermission permission in permissions)
        {
            states[permission] = state;
        }
        Action<AN_GrantPermissionsResult> handler = ActionPermissionsRequestCompleted;
        if (handler != null)
        {
            handler(new AN_GrantPermissionsResult(states));
        }
    }
}
