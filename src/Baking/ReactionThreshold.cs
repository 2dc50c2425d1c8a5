/*
 * Maps a cake quality score to a social reaction for one count of met hashtags. ReactionThreshold
 * holds an ordered array of ReactionThresholdResult bands, and GetReaction walks them in order,
 * returning the first band whose maximum is at least the score, or Angry when none is.
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class ReactionThreshold
    {
        [SerializeField] private int hashtagsMetKey;
        [SerializeField] private ReactionThresholdResult[] reactions;

        public int HashtagsMetKey => hashtagsMetKey;
        public ReactionThresholdResult[] Reactions => reactions;

        /// <summary>
        /// Only each band's maximum is compared, so the order of the array matters. For example,
        /// with bands whose maximums are 40 and 80, a score of 55 skips the first band and returns
        /// the second band's reaction, while a score of 95 matches neither and returns Angry.
        /// </summary>
        public SocialReactionType GetReaction(float score)
        {
            for (int i = 0; i < Reactions.Length; i++)
            {
                if (Reactions[i].CakeQualityMax >= score)
                {
                    return Reactions[i].ReactionType;
                }
            }
            
            return SocialReactionType.Angry;
        }
    }
    
    [Serializable]
    public class ReactionThresholdResult
    {
        /// <summary>
        /// Stored and exposed, but GetReaction does not read it, so it has no effect on which
        /// reaction is chosen.
        /// </summary>
        [SerializeField] private float cakeQualityMin;
        [SerializeField] private float cakeQualityMax;
        [SerializeField] private SocialReactionType reactionType;

        public ReactionThresholdResult()
        {
        }

        public ReactionThresholdResult(float min, float max, SocialReactionType social)
        {
            cakeQualityMin = min;
            cakeQualityMax = max;
            reactionType = social;
        }

        public float CakeQualityMin => cakeQualityMin;
        public float CakeQualityMax => cakeQualityMax;
        public SocialReactionType ReactionType => reactionType;
    }
}
