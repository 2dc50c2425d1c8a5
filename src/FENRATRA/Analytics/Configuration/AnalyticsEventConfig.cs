/*
 * Serializable settings for one analytics event type. The constructor sets the type's full and
 * short names, which are hidden in the inspector; the group name and tracked flag are edited in
 * the inspector.
 */
using System;

using UnityEngine;

namespace FENRATRA.Analytics.Configuration
{
    [Serializable]
    public class AnalyticsEventConfig
    {
        [SerializeField]
        [HideInInspector]
        private string niceName;

        [SerializeField]
        [HideInInspector]
        private string eventTypeFullName;

        [SerializeField]
        private string eventGroupName;

        [SerializeField]
        private bool isTracked;

        public string EventType => eventTypeFullName;
        public string ClassName => niceName;
        public string EventGroupName => eventGroupName;
        public bool TrackEvent => isTracked;

        public AnalyticsEventConfig(Type t)
        {
            // The full name is the key compared against each event's type at lookup.
            eventTypeFullName = t.FullName;
            niceName = t.Name;
        }
    }
}
