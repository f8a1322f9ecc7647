// Stand-in for the GameAnalytics SDK: GameAnalytics, events that record nothing.
using GameAnalyticsSDK.Setup;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        private static readonly Settings _settings = new Settings();

        public static Settings SettingsGA
        {
            get { return _settings; }
        }

        /// <summary>
        /// Events are dropped here; the real SDK sends them to GameAnalytics.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
        }

        public static void NewDesignEvent(string eventName)
        {
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
        }
    }
}
