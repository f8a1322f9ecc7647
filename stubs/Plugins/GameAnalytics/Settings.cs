// Stand-in for the GameAnalytics SDK: GameAnalyticsSDK.Setup.Settings, the SDK's settings the code sets.
namespace GameAnalyticsSDK.Setup
{
    public class Settings
    {
        public bool InfoLogEditor;
        public bool InfoLogBuild;
    }
}
