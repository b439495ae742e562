// Stand-in for the GameAnalytics SDK (an analytics server): each event is recorded in Events and logged.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Error
    }

    public enum GAResourceFlowType
    {
        Source
    }

    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        static void Record(string line)
        {
            Events.Add(line);
            Debug.Log("[analytics] " + line);
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("design " + eventName);
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            Record("error " + severity + " " + message);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Record("business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }
    }
}
