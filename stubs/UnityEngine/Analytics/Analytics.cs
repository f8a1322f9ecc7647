// Stand-in for the Unity engine: UnityEngine.Analytics.Analytics, events that record nothing.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>
        /// Records nothing and always returns Ok; Unity sends the event to its analytics service.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserId(string userId)
        {
            return AnalyticsResult.Ok;
        }
    }
}
