/*
 * ScriptableObject holding the list of per-event settings, loaded from Resources. TryGetConfig
 * loads every asset of this type under the FENRATRA Resources folder and returns one only when
 * exactly one exists. With none it yields null; with duplicates it also logs an error and yields
 * null. TryGetEventData matches entries against the event's runtime type full name.
 */
using System.Collections.Generic;
using FENRATRA.Analytics.Interfaces;

using UnityEngine;

namespace FENRATRA.Analytics.Configuration
{
    /// <summary>
    /// Must be the only asset of this type under a Resources/FENRATRA folder.
    /// </summary>
    public class AnalyticsConfigurationData : ScriptableObject
    {
        private const string ASSET_PATH = "FENRATRA";

        [SerializeField]
        private List<AnalyticsEventConfig> eventsConfig = new List<AnalyticsEventConfig>();

        public IReadOnlyCollection<AnalyticsEventConfig> EventsCollection => eventsConfig.AsReadOnly();

        public bool TryGetEventData(IAnalyticsEvent eventType, out AnalyticsEventConfig data)
        {
            // Find returns the first matching entry, so a later duplicate entry for the same type
            // is never used. The result is null when nothing matches.
            data = eventsConfig.Find(configEntry => configEntry.IsOfType(eventType.GetType()));
            return data != null;
        }

        public static bool TryGetConfig(out AnalyticsConfigurationData asset)
        {
            TryLoadAsset(out asset);
            return asset != null;
        }

        private static bool TryLoadAsset(out AnalyticsConfigurationData asset)
        {
            asset = null;
            AnalyticsConfigurationData[] resources = Resources.LoadAll<AnalyticsConfigurationData>(ASSET_PATH + "/");
            
            // Having several assets counts as having none: asset stays null, so analytics is
            // disabled rather than using an arbitrary one.
            if(resources.Length > 1)
            {
                Debug.LogError("More than one anlytics config detected");
            }
            else if(resources.Length == 1)
            {
                asset = resources[0];
            }

            return asset != null;
        }
    }
}
