/*
 * Lazily created singleton that routes analytics events to senders. On first access it loads the
 * configuration asset and registers one Unity Analytics sender. SendEvent then looks up the
 * event's config entry and forwards data only when that entry exists and is marked tracked. In
 * that case it passes the entry's group name and the event's converted data to each sender.
 */
using System.Collections.Generic;
using UnityEngine;

using FENRATRA.Analytics.Configuration;
using FENRATRA.Analytics.Sender;

namespace FENRATRA.Analytics
{
    public class AnalyticsWrapper
    {
        private static AnalyticsWrapper _instance;

        public static AnalyticsWrapper Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new AnalyticsWrapper();
                }
                return _instance;
            }
        }

        private List<IAnalyticsSender> senderCollection = new List<IAnalyticsSender>();
        private AnalyticsConfigurationData config;

        private AnalyticsWrapper()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Config is loaded before senders. If no single asset is found, config stays null and
            // SendEvent drops every event for the life of the instance.
            FetchConfig();
            FetchSenders();
        }

        private void FetchConfig()
        {
            AnalyticsConfigurationData.TryGetConfig(out config);
        }

        private void FetchSenders()
        {
            senderCollection.Add(new UnityAnalyticsSender());
        }

        private bool TryGetTrackedEvent(IAnalyticsEvent eventType, out AnalyticsEventConfig eventConfig)
        {
            // Both conditions must hold: there must be an entry matching the event's runtime type,
            // and its tracked flag must be set.
            return config.TryGetEventData(eventType, out eventConfig) && eventConfig.TrackEvent;
        }

        public void SendEvent(IAnalyticsEvent eventType)
        {
            AnalyticsEventConfig foundConfig;
            // The null check runs first so TryGetTrackedEvent never dereferences a missing config.
            // ConvertData is called only after these checks pass.
            if (config == null || !TryGetTrackedEvent(eventType, out foundConfig))
            {
                return;
            }
            foreach(IAnalyticsSender senderEntry in senderCollection)
            {
                senderEntry.SendEventData(foundConfig.EventGroupName, eventType.ConvertData());
            }
        }
    }
}
