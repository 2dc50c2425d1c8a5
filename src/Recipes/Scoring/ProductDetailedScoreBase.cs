/*
 * Base for per-category product scores, holding a score and its weight.
 */
namespace Recipes.Scoring
{
    public abstract class ProductDetailedScoreBase
    {
        public float Score { get; protected set; }
        public float ScoreWeight { get; protected set; }
        /// <summary>
        /// Normalized score: 1.5 over weight 2 gives 0.75, and zero weight yields 0.
        /// </summary>
        public float Score01 => ScoreWeight == 0 ? 0 : Score / ScoreWeight;

        public virtual void SetScore(float score, float weight = 1)
        {
            Score = score;
            ScoreWeight = weight;
        }

        public virtual void Fail(DishComponentQualityRequirements requirements)
        {
            Score = -1;
        }
    }
}
