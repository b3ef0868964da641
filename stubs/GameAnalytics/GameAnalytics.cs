// Stand-in for the GameAnalytics SDK's GameAnalytics class: it sends nothing and records the events it is given, each
// also a line for the host to show.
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
            Record("Design:", eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("Design:", eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Record("Progression:" + progressionStatus + ":", progression01);
        }

        // Each event is also shown to the host, without its kind.
        static void Record(string kind, string what)
        {
            events.Add(kind + what);
            UnityEngine.Host.servicesSeen.Add("analytics: " + what);
        }
    }
}
