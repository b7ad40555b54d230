// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics), an analytics service: nothing is sent
// anywhere; CustomEvent takes the call.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
        }
    }
}
