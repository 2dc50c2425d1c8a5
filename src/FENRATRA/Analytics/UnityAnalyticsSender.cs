/*
 * Forwards each event to Unity Analytics as a custom event named by the config's group name, with
 * the converted data as its parameters.
 */
using System.Collections.Generic;

using UnityEngine.Analytics;

using FENRATRA.Analytics.Sender;

namespace FENRATRA.Analytics
{
    public class UnityAnalyticsSender : IAnalyticsSender
    {
        public void SendEventData(string eventName, Dictionary<string, object> data)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
        }
    }
}
