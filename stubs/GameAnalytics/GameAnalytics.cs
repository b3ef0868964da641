// Stand-in for the GameAnalytics SDK's GameAnalytics class: it sends nothing and records the events it is given.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        // Every event given, in order: "Design:<id>", "Design:<id>:<value>" or "Progression:<status>:<id>".
        public static readonly List<string> events = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            events.Add("Design:" + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            events.Add("Design:" + eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            events.Add("Progression:" + progressionStatus + ":" + progression01);
        }
    }
}
