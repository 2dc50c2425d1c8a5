/*
 * Turns an order's score for each preparation stage into a medal sprite on one of five images.
 */
namespace Pizza.GUI.DaySummary
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PizzaDaySummaryPizzaScoreDetails : MonoBehaviour
    {
        [SerializeField] private Sprite goldScore;
        [SerializeField] private Sprite silverScore;
        [SerializeField] private Sprite bronzeScore;
        [SerializeField] private Sprite failedScore;
        [SerializeField] private Image DoughScore;
        [SerializeField] private Image SauceScore;
        [SerializeField] private Image CheeseScore;
        [SerializeField] private Image IngredientScore;
        [SerializeField] private Image FinishesScore;

        public void UpdateScores(OrderSummaryData scoreData)
        {
            DoughScore.sprite = GetProperScoreSprite(scoreData.GetScoreForSource(OrderSummaryData.ScoreSourceType.Dough));
            SauceScore.sprite = GetProperScoreSprite(scoreData.GetScoreForSource(OrderSummaryData.ScoreSourceType.Sauce));
            CheeseScore.sprite = GetProperScoreSprite(scoreData.GetScoreForSource(OrderSummaryData.ScoreSourceType.Cheese));
            IngredientScore.sprite = GetProperScoreSprite(scoreData.GetScoreForSource(OrderSummaryData.ScoreSourceType.Ingredient));
            // The finishes image shows the score of the Time source.
            FinishesScore.sprite = GetProperScoreSprite(scoreData.GetScoreForSource(OrderSummaryData.ScoreSourceType.Time));
        }

        private Sprite GetProperScoreSprite(OrderSummaryData.ScoreType score)
        {
            if (score == OrderSummaryData.ScoreType.Gold)
            {
                return goldScore;
            }
            else if (score == OrderSummaryData.ScoreType.Silver)
            {
                return silverScore;
            }
            else if (score == OrderSummaryData.ScoreType.Bronze)
            {
                return bronzeScore;
            }

            // Any score other than gold, silver or bronze falls back to the failed sprite.
            return failedScore;
        }
    }
}
