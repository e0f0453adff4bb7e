// Stand-in for the parts of the analytics SDK that src/GameAnalyticsSDK lacks: events are recorded
// in GA_Wrapper.events and sent nowhere.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GA_Progression
    {
        public enum GAProgressionStatus
        {
            GAProgressionStatusUndefined = 0,
            GAProgressionStatusStart = 1,
            GAProgressionStatusComplete = 2,
            GAProgressionStatusFail = 3,
        }
    }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02);
        }

        public static void NewDesignEvent(string eventName)
        {
            GA_Wrapper.AddDesignEvent(eventName);
        }
    }

    public static class GA_Wrapper
    {
        /// <summary>Every event given, one line each, e.g. "design Gacha:Draw:Ten".</summary>
        public static readonly List<string> events = new List<string>();

        public static void AddProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            events.Add("progression " + progressionStatus + " " + progression01 + ":" + progression02);
        }

        public static void AddDesignEvent(string eventName)
        {
            events.Add("design " + eventName);
        }

        public static void AddDesignEvent(string eventName, float eventValue)
        {
            events.Add("design " + eventName + " " + eventValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>The severity enum is the game's GA_Error.GAErrorSeverity.</summary>
        public static void AddErrorEvent(Enum severity, string message)
        {
            events.Add("error " + severity + " " + message);
        }
    }
}
