/*
 * Holds notification timing values and the content for each notification id, filled from
 * SushiNotificationsConfigurationNode by default. TryGetNotificationData finds the Entry for an id
 * in the private Entries list and turns it into a GUINotification.Data, loading the image sprite
 * at call time.
 */
using System.Collections.Generic;
using Sushi.GUI.Notifications;
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiNotificationsConfigurationNode))]
    public class SushiNotificationsConfiguration
    {
        [PropertyInitialize]
        public float ShowPrepPhaseEndsSoonSecondsBefore { get; private set; }

        [PropertyInitialize]
        public float ShowDayEndsSoonSecondsBefore { get; private set; }

        [PropertyInitialize]
        public float ShowCleanupEndsSoonSecondsBefore { get; private set; }


        /// <summary>
        /// Private, so callers reach entries only through TryGetNotificationData.
        /// </summary>
        [PropertyInitialize]
        IReadOnlyList<SushiNotificationsConfigurationNode.Entry> Entries { get; set; }

        [PropertyInitialize]
        public float RecipeNotificationsAggregationTime { get; private set; }

        [PropertyInitialize]
        public List<int> BadgeIgnoredProducts { get; set; }

        public bool TryGetNotificationData(string notificationId, out GUINotification.Data data)
        {
            SushiNotificationsConfigurationNode.Entry entry = null;
            // The scan stops at the first entry with a matching id. String == compares ordinally,
            // so ids are case-sensitive.
            foreach (var configEntry in Entries)
            {
                if (configEntry.notificationId == notificationId)
                {
                    entry = configEntry;
                    break;
                }
            }

            // A missing id logs an error and returns false, leaving data at its default value.
            if (entry == null)
            {
                data = default;
                Debug.LogError($"Requested data for notification with id = [{notificationId}] but the notification data was not found in the config");
                return false;
            }

            // Copies the localization ids from the entry. The sprite is loaded through entry.image
            // on every successful call and is not cached here.
            data = new GUINotification.Data
            {
                titleTextLocId = entry.titleTextLocId,
                subtitleTextLocId = entry.subtitleTextLocId,
                contentTextLocId = entry.contentTextLocId,
                image = entry.image.LoadAsset<Sprite>(),
            };
            return true;
        }
    }
}
