// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): there is no service; each event is written to the log.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var line = new StringBuilder("[Analytics] ").Append(customEventName);
            if (eventData != null && eventData.Count > 0)
            {
                line.Append(" {");
                bool first = true;
                foreach (KeyValuePair<string, object> entry in eventData)
                {
                    if (!first) line.Append(", ");
                    first = false;
                    line.Append(entry.Key).Append('=').Append(System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
                }
                line.Append('}');
            }
            Debug.Log(line.ToString());
            // Always returns Ok, with no limit on items or size; Unity can report other results,
            // such as TooManyItems.
            return AnalyticsResult.Ok;
        }
    }
}
