/*
 * Finds the reaction-quality row for a tier, reaction type and cake complexity, returning null
 * when none matches; the complexity string must match exactly, case included.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking.PhotoOfTheDay
{
    [Serializable]
    public class PhotoOfTheDayReactionsQualityConfigurationData : List<ReactionsQualityData>
    {
        [SerializeField]
        private List<ReactionsQualityData> dataCollection;

        public ReactionsQualityData this[BakeryRankingTier tier, SocialReactionType reactionType, string complexity]
        {
            get
            {
                return dataCollection.Find(value => value.TierLevel == tier && value.Reaction == reactionType && value.ComplexityType == complexity);
            }
        }
    }
}
