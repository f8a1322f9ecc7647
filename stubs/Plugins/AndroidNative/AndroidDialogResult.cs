// Stand-in for the Android native plug-in: AndroidDialogResult, the button a dialog was closed with (YES the first, NO the second).
public enum AndroidDialogResult
{
    YES,
    NO
}
