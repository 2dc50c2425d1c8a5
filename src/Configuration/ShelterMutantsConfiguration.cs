/*
 * Holds mutant spawn and population settings filled through PropertyInitialize and adds two
 * lookups over them. One is a threshold list sorted from the highest bottomThreshold down, built
 * on first read and then reused. The other finds the weight for a threshold type.
 */
using Shelter.Mutants;

using System.Collections.Generic;
using System.Linq;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(ShelterMutantsConfigurationNode))]
    public class ShelterMutantsConfiguration
    {
        [PropertyInitialize]
        public float TimeBetweenSpawnAttempts { get; private set; }

        [PropertyInitialize]
        public int MaxAmountOfSpawnedMutants { get; private set; }

        [PropertyInitialize]
        public int MaxMutantsPopulationNumber { get; private set; }

        [PropertyInitialize]
        public int StartingMutantsPopulationNumber { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ShelterMutantsConfigurationNode.MutantPrefab> MutantTypes { get; private set; }

        /// <summary>
        /// Cache for the descending view. It stays null until PopulationThresholdInfosDescending is
        /// first read and is never rebuilt, so it keeps the order of PopulationThresholdInfos as it
        /// was at that moment.
        /// </summary>
        private List<ShelterMutantsConfigurationNode.PopulationThresholdInfo> infosDescending;

        [PropertyInitialize]
        public IReadOnlyList<ShelterMutantsConfigurationNode.PopulationThresholdInfo> PopulationThresholdInfos { get; private set; }

        public IReadOnlyList<ShelterMutantsConfigurationNode.PopulationThresholdInfo> PopulationThresholdInfosDescending
        {
            get
            {
                if (infosDescending == null)
                {
                    // OrderByDescending keeps entries with equal bottomThreshold in their original
                    // order; for example, thresholds 0, 10, 5 come out as 10, 5, 0.
                    infosDescending = PopulationThresholdInfos.OrderByDescending(x => x.bottomThreshold).ToList();
                }

                return infosDescending;
            }
        }

        [PropertyInitialize]
        public IReadOnlyList<ShelterMutantsConfigurationNode.PopulationThresholdWeight> PopulationThresholdWeights { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ShelterMutantsConfigurationNode.PopulationGrowthInfo> PopulationGrowthInfos { get; private set; }

        /// <summary>
        /// Scans in list order and returns the weight of the first entry whose type matches, so a
        /// later duplicate of that type is ignored; with no match or an empty list it returns 0.
        /// </summary>
        public float GetThresholdWeight(ShelterMutantSpawnersManager.PopulationThreshold type)
        {
            for (int i = 0; i < PopulationThresholdWeights.Count; i++)
            {
                if (PopulationThresholdWeights[i].populationThresholdType == type)
                {
                    return PopulationThresholdWeights[i].thresholdWeight;
                }
            }
            return 0f;
        }
    }
}
