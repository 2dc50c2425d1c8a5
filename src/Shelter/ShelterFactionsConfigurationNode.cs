/*
 * Defines a ScriptableObject asset, created from the Configuration/Shelter menu, that holds rules
 * shared by every faction plus the list of per-faction data. It bounds faction radiation, maps a
 * dish's radiation difference to a radiation change through ordered ranges, and maps moods to
 * profit bonuses. It also sets the available and active order counts, the reroll interval, and the
 * recipe threshold for favourite products.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shelter
{
    [CreateAssetMenu(fileName = "ShelterFactionsConfigurationNode", menuName = "Configuration/Shelter/Factions Configuration Node")]
    public class ShelterFactionsConfigurationNode : Configuration.ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// One row of the difference table: a difference from RadiationDiffMin to RadiationDiffMax
        /// maps to RadiationChange, and the list tooltip requires the rows to be sorted by
        /// difference.
        /// </summary>
        [Serializable]
        public class DishRadiationImpact
        {
            [SerializeField]
            private int radiationDiffMin;
            [SerializeField]
            private int radiationDiffMax;
            [SerializeField]
            private int radiationChange;

            public int RadiationDiffMin => radiationDiffMin;
            public int RadiationDiffMax => radiationDiffMax;
            public int RadiationChange => radiationChange;
        }

        /// <summary>
        /// Pairs a faction mood with a profit bonus value.
        /// </summary>
        [Serializable]
        public class MoodProfitBonus
        {
            [SerializeField]
            private FactionMood mood;
            [SerializeField]
            private float bonus;
            
            public FactionMood Mood => mood;
            public float Bonus => bonus;
        }
        
        /// <summary>
        /// With the defaults, radiation stays within 1 to 11, so a faction starting at its default
        /// of 10 can rise by at most 1.
        /// </summary>
        [Tooltip("Faction radiation won't decrease below this value.")]
        [SerializeField]
        private int minFactionRadiation = 1;
        [Tooltip("Faction radiation won't increase above this value.")]
        [SerializeField]
        private int maxFactionRadiation = 11;
        [Tooltip("Ordered by radiation difference from lowest to highest.")]
        [SerializeField]
        private List<DishRadiationImpact> dishRadiationImpacts;
        [SerializeField]
        private List<MoodProfitBonus> moodProfitBonuses;
        [Tooltip("How many orders will faction have available after rerolling. Required UI adjustments to change.")]
        [SerializeField]
        private int availableOrdersCount = 3;
        [Tooltip("How many special orders can player activate at any one time. Does not count plot quests.")]
        [SerializeField]
        private int maxActiveOrdersCount = 3;
        [Tooltip("Inactive faction orders are randomized every few days.")]
        [SerializeField]
        private int ordersRerollIntervalDays = 2;
        /// <summary>
        /// The default of 2 means a product that appears in only one known recipe cannot become a
        /// favourite.
        /// </summary>
        [Tooltip("Favourite products for factions will be picked only from those, which are present in at least a certain number of known recipes.")]
        [SerializeField]
        private int favouriteProductMinRecipeCount = 2;
        [SerializeField]
        private List<ShelterFactionConfigurationData> factionsConfiguration;
        
        public int MinFactionRadiation => minFactionRadiation;
        public int MaxFactionRadiation => maxFactionRadiation;
        public IReadOnlyList<DishRadiationImpact> DishRadiationImpacts => dishRadiationImpacts;
        public IReadOnlyList<MoodProfitBonus> MoodProfitBonuses => moodProfitBonuses;
        public IReadOnlyList<ShelterFactionConfigurationData> FactionsConfiguration => factionsConfiguration;
        public int AvailableOrdersCount => availableOrdersCount;
        public int MaxActiveOrdersCount => maxActiveOrdersCount;
        public int OrdersRerollIntervalDays => ordersRerollIntervalDays;
        public int FavouriteProductMinRecipeCount => favouriteProductMinRecipeCount;
    }
}
