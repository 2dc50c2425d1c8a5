/*
 * One configuration row giving, for a bakery tier, reaction type and cake complexity name, the
 * share of the base reaction total that goes to that reaction.
 */
using System;
using UnityEngine;

namespace Baking.PhotoOfTheDay
{
    [Serializable]
    public class ReactionsQualityData
    {
        [SerializeField]
        private BakeryRankingTier tierLevel;
        public BakeryRankingTier TierLevel
        {
            get { return tierLevel; }
            set { tierLevel = value; }
        }

        [SerializeField]
        private string complexityType;
        public string ComplexityType
        {
            get { return complexityType; }
            set { complexityType = value; }
        }

        [SerializeField]
        private SocialReactionType reaction;
        public SocialReactionType Reaction
        {
            get { return reaction; }
            set { reaction = value; }
        }

        /// <summary>
        /// A percentage, which the helper divides by 100, so 25 gives a quarter of the base total.
        /// </summary>
        [SerializeField]
        private int complexityValue;
        public int ComplexityValue
        {
            get { return complexityValue; }
            set { complexityValue = value; }
        }
    }
}
