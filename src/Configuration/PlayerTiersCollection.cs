using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    /// <summary>
    /// Serialized wrapper whose lookups read only the serialized playerTierRanges list, not the
    /// items of the List base class.
    /// </summary>
    [Serializable]
    public class PlayerTiersCollection : List<PlayerTierRange>
    {
        [SerializeField]
        private List<PlayerTierRange> playerTierRanges = new List<PlayerTierRange>();

        /// <summary>
        /// Finds the range configured for a tier; returns null when none exists, and throws if the
        /// same tier appears twice.
        /// </summary>
        public PlayerTierRange this[BakeryRankingTier tier]
        {
            get
            {
                return playerTierRanges.SingleOrDefault(value => value.BakeryRankingTier == tier);
            }
        }


        /// <summary>
        /// Maps a points total to a tier. Ranges must not overlap strictly, or SingleOrDefault
        /// throws.
        /// </summary>
        public BakeryRankingTier this[int points]
        {
            get
            {
                // MinThreshold is inclusive and MaxThreshold exclusive, so a shared threshold
                // matches the higher range.
                var result = playerTierRanges.SingleOrDefault(value => points >= value.MinThreshold && points < value.MaxThreshold);
                if (result == null)
                {
                    // Min and Max throw on an empty list, so at least one range must be
                    // configured.
                    if (points >= playerTierRanges.Min(value => value.MinThreshold))
                    {
                        if (points <= playerTierRanges.Max(value => value.MaxThreshold))
                        {
                            // Values inside the overall span that match no range, such as the
                            // highest MaxThreshold itself, fall back to Tier1.
                            return BakeryRankingTier.Tier1;
                        }
                        else
                        {
                            // Anything above the highest MaxThreshold is treated as Tier4.
                            return BakeryRankingTier.Tier4;
                        }
                    }

                    // Points below every MinThreshold also give Tier1.
                    return BakeryRankingTier.Tier1;
                }

                return result.BakeryRankingTier;
            }
        }
    }
}
