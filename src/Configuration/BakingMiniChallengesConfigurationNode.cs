/*
 * Configuration asset pairing a list of mini-challenge appearance data with a list of
 * mini-challenge definitions. Both are exposed as IReadOnlyList, so callers can index and count
 * but not add or remove through these getters.
 */
using System.Collections.Generic;

using UnityEngine;

using Baking;
using Baking.GameplayFlow;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingMiniChallengesConfigurationNode", menuName = "Configuration/Baking/Mini Challenges Configuration Node")]
    public class BakingMiniChallengesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<BakingMiniChallengeAppearData> appearDataCollection = new List<BakingMiniChallengeAppearData>();
        [SerializeField]
        private List<BakingMiniChallengeDefinition> defintionCollection;

        public IReadOnlyList<BakingMiniChallengeAppearData> AppearDataCollection => appearDataCollection;
        public IReadOnlyList<BakingMiniChallengeDefinition> DefintionCollection => defintionCollection;
    }
}
