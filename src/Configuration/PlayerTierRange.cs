using System;

using UnityEngine;

namespace Configuration
{
    /// <summary>
    /// One tier's points band; PlayerTiersCollection treats MinThreshold as inclusive and
    /// MaxThreshold as exclusive.
    /// </summary>
    [Serializable]
    public class PlayerTierRange
    {
        [SerializeField]
        private BakeryRankingTier bakeryRankingTier;
        [SerializeField]
        private int minThreshold;
        [SerializeField]
        private int maxThreshold;

        public BakeryRankingTier BakeryRankingTier { get => bakeryRankingTier; set => bakeryRankingTier = value; }
        public int MinThreshold { get => minThreshold; set => minThreshold = value; }
        public int MaxThreshold { get => maxThreshold; set => maxThreshold = value; }
    }
}
