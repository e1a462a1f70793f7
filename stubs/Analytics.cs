// Stand-in for Unity Analytics (UnityEngine.Analytics): an event is printed, not sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log($"Analytics: {customEventName} " + string.Join(", ", eventData.Select(e => $"{e.Key}={e.Value}")));
        }
    }
}
