/*
 * Holds the inspector-edited data for one lore location and exposes it through read-only getters:
 * its numeric id, icon, whether it starts unlocked, localisation keys for its name and summary,
 * and its list of lore entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shelter
{
    [Serializable]
    public class LocationLoreConfigurationData
    {
        [SerializeField]
        private int id;

        [SerializeField]
        private Sprite icon;

        [SerializeField]
        private bool isUnlockedAtStart;

        [SerializeField]
        private string nameLocId;

        [SerializeField]
        private string loreSummaryLocId;

        [SerializeField]
        private List<string> loreEntries;

        public int Id => id;
        public Sprite Icon => icon;
        public bool IsUnlockedAtStart => isUnlockedAtStart;
        public string NameLocId => nameLocId;
        public string LoreSummaryLocId => loreSummaryLocId;
        public IReadOnlyList<string> LoreEntries => loreEntries;
    }
}
