/*
 * Holds the runtime lore state of one location: an unlocked flag seeded from its configuration,
 * and the entries unlocked so far, which are always a prefix of the configured lore entries.
 */
namespace Shelter.Lore
{
    using System.Collections.Generic;
    using UnityEngine;

    public class LocationLore
    {
        private LocationLoreConfigurationData config;
        private List<string> unlockedEntries = new List<string>();

        public LocationLore(LocationLoreConfigurationData config)
        {
            this.config = config;
            this.IsUnlocked = config.IsUnlockedAtStart;
        }

        public int Id => this.config.Id;
        public Sprite Icon => this.config.Icon;
        public string LocationLocId => this.config.NameLocId;
        public string SummaryLocId => this.config.LoreSummaryLocId;
        public IReadOnlyList<string> UnlockedEntries => this.unlockedEntries;

        public bool IsUnlocked;

        /// <summary>
        /// Entries unlock strictly in configuration order. With three configured and one unlocked,
        /// a call adds entry index 1 and returns true; once all three are unlocked, it returns
        /// false and changes nothing.
        /// </summary>
        public bool UnlockNextEntry()
        {
            if (this.unlockedEntries.Count < this.config.LoreEntries.Count)
            {
                this.unlockedEntries.Add(this.config.LoreEntries[this.unlockedEntries.Count]);
                return true;
            }

            return false;
        }
    }
}
