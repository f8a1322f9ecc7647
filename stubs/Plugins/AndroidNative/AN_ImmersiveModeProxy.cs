// Stand-in for the Android native plug-in: AN_ImmersiveModeProxy; there are no system bars to hide here.
public static class AN_ImmersiveModeProxy
{
    public static void enableImmersiveMode()
    {
    }
}
