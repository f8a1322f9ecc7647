// Stand-in for the Facebook SDK: FBSettings, the SDK's settings the code sets.
public static class FBSettings
{
    public static bool Logging;
}
