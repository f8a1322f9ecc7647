// Stand-in for the Android native plug-in: the switch that stands for the user's answer to Android's permission requests.
//
// AndroidPermissionsStandIn.Grant (default true): every permission is granted, IsPermissionGranted
// answers true and a request answers GRANTED. Set it to false (from the Player or a test) and every
// permission is missing: IsPermissionGranted answers false, IsRequestPermissionRationale answers
// true (Android asks for an explanation after a refusal) and a request answers PERMISSION_DENIED.
// AndroidPermissionsStandIn.AskAgain false as well: the user refused for good ("don't ask again"),
// so IsRequestPermissionRationale answers false.
public static class AndroidPermissionsStandIn
{
    public static bool Grant = true;

    public static bool AskAgain = true;
}
