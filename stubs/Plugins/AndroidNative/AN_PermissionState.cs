// Stand-in for the Android native plug-in: AN_PermissionState, the answer to one permission request.
public enum AN_PermissionState
{
    GRANTED,
    PERMISSION_DENIED
}
