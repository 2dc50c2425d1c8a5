/*
 * Global faction and order settings filled through PropertyInitialize attributes. These include
 * the faction list, order counts and reroll interval, radiation bounds, dish radiation impacts and
 * mood-based profit bonuses. GetMoodProfitBonus looks up the bonus for a mood and returns 1 when
 * none is configured.
 */
using System.Collections.Generic;
using Configuration;

namespace Shelter
{
    [PropertyInitializeDefaultType(typeof(ShelterFactionsConfigurationNode))]
    public class ShelterFactionsConfiguration
    {
        /// <summary>
        /// Starts as an empty list, so reading it before initialisation gives no factions rather
        /// than null.
        /// </summary>
        [PropertyInitialize(CustomPropertyName = "FactionsConfiguration")]
        public IReadOnlyList<ShelterFactionConfigurationData> Factions { get; private set; } = new List<ShelterFactionConfigurationData>();

        [PropertyInitialize]
        public int AvailableOrdersCount { get; private set; }

        [PropertyInitialize]
        public int MaxActiveOrdersCount { get; private set; }

        [PropertyInitialize]
        public int OrdersRerollIntervalDays { get; private set; }

        [PropertyInitialize]
        public int FavouriteProductMinRecipeCount { get; private set; }

        [PropertyInitialize]
        public int MinFactionRadiation { get; private set; }

        [PropertyInitialize]
        public int MaxFactionRadiation { get; private set; }
        
        [PropertyInitialize]
        public IReadOnlyList<ShelterFactionsConfigurationNode.DishRadiationImpact> DishRadiationImpacts { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ShelterFactionsConfigurationNode.MoodProfitBonus> MoodProfitBonuses { get; private set; }
        public float GetMoodProfitBonus(FactionMood mood)
        {
            // A linear scan where the first entry with a matching mood wins. Duplicate moods later
            // in the list are never read.
            for (int i = 0; i < MoodProfitBonuses.Count; i++)
            {
                ShelterFactionsConfigurationNode.MoodProfitBonus bonus = MoodProfitBonuses[i];
                if (bonus.Mood == mood)
                    return bonus.Bonus;
            }
            // Default for a mood with no configured entry, including when the list is empty.
            return 1;
        }
    }
}
