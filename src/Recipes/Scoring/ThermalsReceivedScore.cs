/*
 * Pairs a GoodnesType with a thermal score value and records its outcome type, forming one entry
 * in ProductDetailedThermalScore's list.
 */
using UnityEngine;
using LanleTix;

namespace Recipes.Scoring
{
    public class ThermalsReceivedScore : SerializablePair<GoodnesType, float>
    {
        public ProductScoreOutcomeType ScoreOutcomeType { get; private set; }

        /// <summary>
        /// Builds an entry whose outcome defaults to Perfect. Fail passes Missing together with a
        /// value of 0.
        /// </summary>
        public static ThermalsReceivedScore
            Set(GoodnesType goodnesType, float value, ProductScoreOutcomeType scoreType = ProductScoreOutcomeType.Perfect)
        {
            return new ThermalsReceivedScore()
            {
                key = goodnesType,
                value = value,
                ScoreOutcomeType = scoreType,
            };
        }
    }
}
