/*
 * One configuration row: for a bakery tier and a number of cake hashtags matching today's, the
 * base total of reactions a photo of the day receives before the random modifier.
 */
using System;
using UnityEngine;

namespace Baking.PhotoOfTheDay
{
    [Serializable]
    public class ReactionsAmountData
    {
        [SerializeField]
        private BakeryRankingTier tierLevel;
        public BakeryRankingTier TierLevel
        {
            get { return tierLevel; }
            set { tierLevel = value; }
        }

        [SerializeField]
        private int pairedHashtags;
        public int PairedHashtags
        {
            get { return pairedHashtags; }
            set { pairedHashtags = value; }
        }

        [SerializeField]
        private int reactionsAmount;
        public int ReactionsAmount
        {
            get { return reactionsAmount; }
            set { reactionsAmount = value; }
        }
    }
}
