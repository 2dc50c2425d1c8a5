using Baking.GameplayFlow;
using Configuration;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class BakingMiniChallengeAppearData
    {
        [SerializeField] private float appearTime;
        /// <summary>
        /// Indexed by challenge count; the configured data must fix what an index beyond the array
        /// length means.
        /// </summary>
        [SerializeField] private float[] appearProbabilityByChallengeCount;

        /// <summary>
        /// The time from player's spawn.
        /// </summary>
        public float AppearTime
        {
            get
            {
                return appearTime;
            }
        }

        /// <summary>
        /// Probability of given mini challenge from predefined array.
        /// </summary>
        public float[] AppearProbabilityByChallengeCount
        {
            get
            {
                return appearProbabilityByChallengeCount;
            }
        }
    }

    [PropertyInitializeDefaultType(typeof(BakingMiniChallengesConfigurationNode))]
    public class BakingMiniChallengesConfiguration
    {
        /// <summary>
        /// List of mini challenge appear data.
        /// </summary>
        [PropertyInitialize(CustomPropertyName = "AppearDataCollection")]
        private List<BakingMiniChallengeAppearData> AppearDataCollectionInternal { get; set; }

        /// <summary>
        /// List of mini challenge definitions.
        /// </summary>
        [PropertyInitialize(CustomPropertyName = "DefintionCollection")]
        private List<BakingMiniChallengeDefinition> DefinitionsInternal { get; set; }

        /// <summary>
        /// Read only list of <see cref="BakingMiniChallengeAppearData"/>.
        /// </summary>
        public IReadOnlyList<BakingMiniChallengeAppearData> AppearDataCollection
        {
            get
            {
                // Returns the backing list itself, so a cast back to List allows changes.
                return AppearDataCollectionInternal;
            }
        }

        /// <summary>
        /// Read only list of <see cref="BakingMiniChallengeDefinition"/>.
        /// </summary>
        public IReadOnlyList<BakingMiniChallengeDefinition> Definitions
        {
            get
            {
                return DefinitionsInternal;
            }
        }
    }
}
