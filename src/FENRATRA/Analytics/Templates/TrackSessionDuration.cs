/*
 * Reports session length when the application quits, sending Time.unscaledTime, the seconds since
 * startup unaffected by time scale, under "session_duration".
 */
using System.Collections.Generic;
using FENRATRA.Analytics.Interfaces;

using UnityEngine;

namespace FENRATRA.Analytics.Templates
{
    public class TrackSessionDuration : MonoBehaviour, IAnalyticsEvent
    {
        const string SESSION_DURATION_KEY = "session_duration";

        public Dictionary<string, object> ConvertData()
        {
            return new Dictionary<string, object>()
            {
                { SESSION_DURATION_KEY, Time.unscaledTime }
            };
        }

        private void OnApplicationQuit()
        {
            this.Send();
        }
    }
}
