/*
 * Pairs a product ID with a taste score and records how that taste result turned out, forming an
 * entry in ProductDetailedTasteScore's list.
 */
using LanleTix;

namespace Recipes.Scoring
{
    public class TasteTakenToExpected : SerializablePair<int, float>
    {
        public ProductScoreOutcomeType ScoreOutcomeType { get; private set; }

        /// <summary>
        /// Builds an entry with Perfect as the outcome unless another is passed. Fail overrides
        /// this default with Missing.
        /// </summary>
        public static TasteTakenToExpected Set(int productID, float scoreValue,
            ProductScoreOutcomeType type = ProductScoreOutcomeType.Perfect)
        {
            return new TasteTakenToExpected()
            {
                key = productID,
                value = scoreValue,
                ScoreOutcomeType = type,
            };
        }
    }
}
