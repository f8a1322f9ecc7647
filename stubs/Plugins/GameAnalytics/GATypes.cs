// Stand-in for the GameAnalytics SDK: the event kinds the code sends.
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Error
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public enum GAProgressionStatus
    {
        Complete
    }
}
