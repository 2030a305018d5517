// Stand-in for Unity Analytics (UnityEngine.Analytics): AnalyticsEvent.Custom logs each event to
// the console instead of sending it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class AnalyticsEvent
    {
        /// <summary>
        /// Logs "[UnityAnalytics] name {key=value, ...}" and returns Ok.
        /// </summary>
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            StringBuilder line = new StringBuilder("[UnityAnalytics] ");
            line.Append(customEventName);
            line.Append(" {");
            if (eventData != null)
            {
                bool first = true;
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    if (!first)
                    {
                        line.Append(", ");
                    }
                    first = false;
                    line.Append(pair.Key);
                    line.Append('=');
                    line.Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }
            line.Append('}');

            Console.WriteLine(line.ToString());
            // Always Ok here, unlike Unity Analytics, which can report other results.
            return AnalyticsResult.Ok;
        }
    }
}
