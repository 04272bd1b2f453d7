// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): it keeps the design events it is given
// and reports each one.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();
        public static bool Initialized { get; private set; }

        internal static void Reset() { Events.Clear(); Initialized = false; }

        public static void Initialize() { Initialized = true; }

        public static void NewDesignEvent(string eventName) { Record(eventName); }

        public static void NewDesignEvent(string eventName, float eventValue) { Record(eventName + " " + eventValue); }

        static void Record(string line)
        {
            Events.Add(line);
            Engine.Report("analytics " + line);
        }
    }
}
