/*
 * Asset that holds notification entries, each keyed by a string ID with title, subtitle and
 * content localization keys and an image reference. It also holds how many seconds before the
 * preparation, day and cleanup phases end the "ends soon" notices appear, the products ignored for
 * badges, and a recipe notification aggregation time. OnValidate scans the entries for repeated
 * IDs and logs an error for each repeat, but changes no data.
 */
using AssetBundles;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiNotificationsConfigurationNode", menuName = "Configuration/Sushi/Sushi Notifications Configuration Node")]
    public class SushiNotificationsConfigurationNode : ScriptableObjectConfigurationNode {
        [Serializable]
        public class Entry
        {
            public string notificationId;
            public string titleTextLocId;
            public string subtitleTextLocId;
            public string contentTextLocId;
            public AssetBundleAssetReference image;
        }

        [SerializeField] private Entry[] entries;
        [Tooltip("\"The Preparation Phase ends soon\" notification will show this many seconds before the phase ends")]
        [SerializeField] private float showPrepPhaseEndsSoonSecondsBefore = 30;
        [Tooltip("\"The Day ends soon notification\" will show this many seconds before the phase ends")]
        [SerializeField] private float showDayEndsSoonSecondsBefore = 30;
        [Tooltip("\"The Cleanup Phase ends soon notification\" will show this many seconds before the phase ends")]
        [SerializeField] private float showCleanupEndsSoonSecondsBefore = 30;
        [Header("Notification Badges")]
        [SerializeField] private List<int> badgeIgnoredProducts;
        /// <summary>
        /// Defaults to 0.5. No unit is stated here.
        /// </summary>
        [SerializeField] private float recipeNotificationsAggregationTime = 0.5f;

        /// <summary>
        /// Callers get a read-only view of the array: they cannot replace elements through it, but
        /// each Entry's public fields stay writable.
        /// </summary>
        public IReadOnlyList<Entry> Entries => entries;
        public float ShowPrepPhaseEndsSoonSecondsBefore => showPrepPhaseEndsSoonSecondsBefore;
        public float ShowDayEndsSoonSecondsBefore => showDayEndsSoonSecondsBefore;
        public float ShowCleanupEndsSoonSecondsBefore => showCleanupEndsSoonSecondsBefore;
        public List<int> BadgeIgnoredProducts => badgeIgnoredProducts;
        public float RecipeNotificationsAggregationTime => recipeNotificationsAggregationTime;

        private void OnValidate()
        {
            // With no array assigned there is nothing to check.
            if (entries == null) return;
            
            // The default string comparer is case-sensitive, so "Intro" and "intro" count as
            // different IDs.
            var knownIds = new HashSet<string>();

            foreach (var entry in entries)
            {
                // Add returns false when the ID is already present. For IDs "a", "b", "a" the
                // third entry logs "Duplicate Id (a)". Three copies of an ID log two errors, and a
                // second null ID is also reported.
                if (knownIds.Add(entry.notificationId)) continue;
                Debug.LogError("Duplicate Id (" + entry.notificationId + ")");
            }
        }
    }
}
