// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): nothing is sent anywhere; each custom
// event is kept in memory, in the order sent, with a copy of its data.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        static readonly List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
        }

        /// <summary>Forgets the events (with the engine's world).</summary>
        internal static void Reset()
        {
            events.Clear();
        }
    }
}
