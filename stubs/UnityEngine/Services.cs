// Stand-ins for Unity Ads and Unity Analytics (not Unity's code). No advertisement is ever ready
// unless a test's own call makes one so; analytics events are recorded and printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool ready;
        static ShowResult result;

        public static bool isShowing { get { return false; } }

        public static bool IsReady(string placementId) { return ready; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult shown = ready ? result : ShowResult.Failed;
            ready = false;
            showOptions?.resultCallback?.Invoke(shown);
        }

        /// <summary>Tests only: makes one video ready, ending with the given result.</summary>
        public static void MakeReadyForTest(ShowResult showResult)
        {
            ready = true;
            result = showResult;
        }

        internal static void Reset() { ready = false; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static readonly List<string> events = new List<string>();

        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(customEventName);
            string data = eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Host.Log("Analytics: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}
