// Stand-in for the Android native plug-in: the switch that stands for the user's answer to Android's permission requests.
//
// AndroidPermissionsStandIn.Grant (default true): every permission is granted, IsPermissionGranted
// answers true and a request answers GRANTED. Set it to false (from the Player or a test) and every
// permission is missing: IsPermissionGranted answers false, IsRequestPermissionRationale answers
// true (Android asks for an explanation after a refusal) and a request answers PERMISSION_DENIED.
public static class AndroidPermissionsStandIn
{
    public static bool Grant = true;
}
