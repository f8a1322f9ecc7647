// Stand-in for the Android native plug-in: AN_GrantPermissionsResult, the answers to one permissions request.
using System.Collections.Generic;

public class AN_GrantPermissionsResult
{
    private readonly Dictionary<AN_ManifestPermission, AN_PermissionState> _requestedPermissionsState;

    public AN_GrantPermissionsResult(Dictionary<AN_ManifestPermission, AN_PermissionState> requestedPermissionsState)
    {
        _requestedPermissionsState = requestedPermissionsState;
    }

    /// <summary>
    /// The request itself went through (the answers may still be refusals).
    /// </summary>
    public bool IsSucceeded
    {
        get { return true; }
    }

    public bool IsFailed
    {
        get { return !IsSucceeded; }
    }

    public Dictionary<AN_ManifestPermission, AN_PermissionState> RequestedPermissionsState
    {
        get { return _requestedPermissionsState; }
    }
}
