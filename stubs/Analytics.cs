// Stand-in for Unity Cloud Analytics (UnityEngine.Cloud.Analytics): UnityAnalytics with the custom events kept in memory.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class UnityAnalytics
    {
        public static string ProjectId;   // set by StartSDK
        public static List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult StartSDK(string appId) { ProjectId = appId; return AnalyticsResult.Ok; }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
