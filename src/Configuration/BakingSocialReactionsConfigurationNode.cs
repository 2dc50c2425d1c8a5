/*
 * Configuration asset bundling social reaction settings: point constants, a reaction collection,
 * reaction thresholds with hashtags and cake complexity reactions.
 */
using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingSocialReactionsConfigurationNode", menuName = "Configuration/Baking Social Reactions Configuration Node")]
    public class BakingSocialReactionsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private ReactionPointsConsts reactionPointsConsts;

        /// <summary>
        /// The arrays are handed out by reference, so a caller writing an element changes the
        /// asset's in-memory data; their length is fixed by the inspector.
        /// </summary>
        [SerializeField]
        private SocialReaction[] socialReactionsCollectionData;

        [SerializeField]
        private ReactionThreshold[] socialReactionsThresholdsWithHashtags;

        [SerializeField]
        private CakeComplexityReaction[] cakeComplexityReactions;

        public SocialReaction[] SocialReactionsCollectionData => socialReactionsCollectionData;
        public ReactionThreshold[] SocialReactionsThresholdsWithHashtags => socialReactionsThresholdsWithHashtags;
        public ReactionPointsConsts ReactionPointsConsts => reactionPointsConsts;
        public CakeComplexityReaction[] CakeComplexityReactions => cakeComplexityReactions;
    }
}
