using System;
using System.Linq;
using Configuration;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Holds the reaction scoring tables; the private properties are filled by PropertyInitialize
    /// from the configuration entries named in CustomPropertyName, so renaming those strings breaks
    /// loading.
    /// </summary>
    [Serializable]
    [PropertyInitializeDefaultType(typeof(BakingSocialReactionsConfigurationNode))]
    public class BakingSocialReactionsConfiguration
    {
        /// <summary>
        /// Get reaction points for frosting
        /// 
        /// </summary>
        /// <returns></returns>
        public float ReactionsPerFrostingSide => reactionPointsConsts.reactionsPerFrostingSide;

        /// <summary>
        /// Gets reaction points for whipped cream
        /// 
        /// </summary>
        /// <returns></returns>
        public float ReactionsPerIntervalOfWhippedCream => reactionPointsConsts.reactionsPerIntervalOfWhippedCream;

        /// <summary>
        /// Gets reaction points for whipped cream
        /// 
        /// </summary>
        /// <returns></returns>
        public float ReactionsPerInstanceOfWhippedCream => reactionPointsConsts.reactionsPerInstanceOfWhippedCream;

        /// <summary>
        /// Gets reaction points for toppings
        /// 
        /// </summary>
        /// <returns></returns>
        public float ReactionPerToppingInstance => reactionPointsConsts.reactionPerToppingInstance;

        /// <summary>
        /// Gets reaction points for dusting sugar
        /// 
        /// </summary>
        /// <returns></returns>
        public float ReactionPerDustingGram => reactionPointsConsts.reactionPerDustingGram;

        /// <summary>
        /// Gets reaction points for fruits
        /// 
        /// </summary>
        /// <returns></returns>
        public float ReactionsPerFruitFragment => reactionPointsConsts.reactionsPerFruitFragment;

        /// <summary>
        /// Gets reaction points for decorations
        /// 
        /// </summary>
        /// <returns></returns>
        public float ReactionsPerDecoration => reactionPointsConsts.reactionsPerDecoration;
        
        /// <summary>
        /// Every Reactions* getter reads through this object, so a missing ReactionPointsConsts
        /// entry makes each of them throw.
        /// </summary>
        [PropertyInitialize(CustomPropertyName = "ReactionPointsConsts")]
        private ReactionPointsConsts reactionPointsConsts { get; set; }
        
        [PropertyInitialize(CustomPropertyName = "SocialReactionsCollectionData")]
        private SocialReaction[] socialReactionsCollectionData { get; set; }
        
        [PropertyInitialize(CustomPropertyName = "SocialReactionsThresholdsWithHashtags")]
        private ReactionThreshold[] socialReactionsThresholdsWithHashtags { get; set; }
        
        [PropertyInitialize(CustomPropertyName = "CakeComplexityReactions")]
        private CakeComplexityReaction[] cakeComplexityReactions { get; set; }
        
        /// <summary>
        /// Returns the first entry of the given type; later duplicates are ignored, and null comes
        /// back when the type is absent.
        /// </summary>
        private SocialReaction GetSocialReactionData(SocialReactionType reactionType)
        {
            return socialReactionsCollectionData.FirstOrDefault(data => data.ReactionType == reactionType);
        }

        /// <summary>
        /// Get the reaction for the cake with the <paramref name="hashtagsMet"/> and <paramref name="score"/>
        /// </summary>
        /// <param name="score">The score of weighted hashtags</param>
        /// <param name="hashtagsMet">The number of target hashtags met by this order target score</param>
        /// <returns></returns>
        public SocialReactionType GetScoreReaction(float score, int hashtagsMet)
        {
            // Only an exact match on the hashtag count is used; a count with no row of its own
            // does not fall back to a nearby row.
            ReactionThreshold threshold = socialReactionsThresholdsWithHashtags.FirstOrDefault(threshold => threshold.HashtagsMetKey == hashtagsMet);
            if (threshold != null)
            {
                return threshold.GetReaction(score);
            }
            // An unconfigured hashtag count always scores Angry, whatever the score.
            return SocialReactionType.Angry;
        }

        /// <summary>
        /// Get the reaction image for the reaction
        /// </summary>
        /// <param name="reactionType"></param>
        /// <returns></returns>
        public Sprite GetReactionImage(SocialReactionType reactionType)
        {
            SocialReaction socialData = GetSocialReactionData(reactionType);
            if (socialData != null)
            {
                return socialData.ReactionImage;
            }
            // A caller must cope with a null sprite for a reaction type that has no entry.
            return null;
        }
        
        /// <summary>
        /// Gets the cake complexity reaction by its hashtag.
        /// </summary>
        /// <param name="tag">They hashtag for the state to retrieve</param>
        /// <returns></returns>
        public CakeComplexityReaction GetReactionsByComplexityTag(string tag)
        {
            // Equals is ordinal and case-sensitive, and an entry with a null Hashtag throws here.
            return cakeComplexityReactions.FirstOrDefault(elem => elem.Hashtag.Equals(tag));
        }
        
        /// <summary>
        /// Gets the reaction points of a social reaction type
        /// </summary>
        /// <param name="reactionType"></param>
        /// <returns></returns>
        public int GetReactionPoints(SocialReactionType reactionType)
        {
            var data = GetSocialReactionData(reactionType);
            if (data != null)
            {
                return data.LikePoints;
            }
            // A reaction type that has no entry is worth zero like points.
            return 0;
        }
    }
}
