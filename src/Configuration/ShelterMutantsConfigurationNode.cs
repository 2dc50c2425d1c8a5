/*
 * Editor asset with mutant spawning and population settings. It holds the spawn attempt interval,
 * caps on spawned mutants and on the population, and the starting population. It also has a prefab
 * and lure id for each mutant type, plus three lists keyed by
 * ShelterMutantSpawnersManager.PopulationThreshold. These lists give each threshold's lower bound,
 * spawn weight and growth cooldown.
 */
namespace Configuration
{
    using System;
    using System.Collections.Generic;
    using Shelter.Mutants;
    using UnityEngine;

    /// <summary>
    /// Shelter mutants configuration node class.
    /// </summary>
    [CreateAssetMenu(fileName = "ShelterMutantsConfigurationNode", menuName = "Configuration/Shelter/Mutants Configuration Node")]
    public class ShelterMutantsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] private float timeBetweenSpawnAttempts;
        [SerializeField] private int maxAmountOfSpawnedMutants;
        [SerializeField] private int maxMutantsPopulationNumber;
        [SerializeField] private int startingMutantsPopulationNumber;
        [SerializeField] private List<MutantPrefab> mutantTypes;

        /// <summary>
        /// The three threshold lists are independent; nothing in this class checks that they cover
        /// the same threshold types or keep the same order.
        /// </summary>
        [SerializeField] private List<PopulationThresholdInfo> populationThresholdInfos;
        [SerializeField] private List<PopulationThresholdWeight> populationThresholdWeights;
        [SerializeField] private List<PopulationGrowthInfo> populationGrowthInfos;

        public float TimeBetweenSpawnAttempts => this.timeBetweenSpawnAttempts;
        public int MaxAmountOfSpawnedMutants => this.maxAmountOfSpawnedMutants;
        public int MaxMutantsPopulationNumber => this.maxMutantsPopulationNumber;
        public int StartingMutantsPopulationNumber => this.startingMutantsPopulationNumber;
        public IReadOnlyList<MutantPrefab> MutantTypes => this.mutantTypes;
        public IReadOnlyList<PopulationThresholdInfo> PopulationThresholdInfos => this.populationThresholdInfos;
        public IReadOnlyList<PopulationThresholdWeight> PopulationThresholdWeights => this.populationThresholdWeights;
        public IReadOnlyList<PopulationGrowthInfo> PopulationGrowthInfos => this.populationGrowthInfos;

        /// <summary>
        /// A class, so entries read through MutantTypes are the serialized objects themselves, not
        /// copies.
        /// </summary>
        [Serializable]
        public class MutantPrefab
        {
            public MutantType mutantType;
            public Mutant mutant;
            public int mutantLureID;
        }

        /// <summary>
        /// A struct; entries read from PopulationGrowthInfos are copies.
        /// </summary>
        [Serializable]
        public struct PopulationGrowthInfo
        {
            public ShelterMutantSpawnersManager.PopulationThreshold thresholdType;
            [Tooltip("Represented in seconds")]
            public int growthCooldown;
        }

        [Serializable]
        public struct PopulationThresholdInfo
        {
            public ShelterMutantSpawnersManager.PopulationThreshold thresholdType;
            public int bottomThreshold;
        }

        [Serializable]
        public struct PopulationThresholdWeight
        {
            public ShelterMutantSpawnersManager.PopulationThreshold populationThresholdType;
            /// <summary>
            /// Range only limits inspector input. Following the tooltip, 0.25 stands for a 25
            /// percent chance.
            /// </summary>
            [Range(0.0f, 1.0f)]
            [Tooltip("Value represents % chance of spawning")]
            public float thresholdWeight;
        }
    }
}
