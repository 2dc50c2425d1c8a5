/*
 * Fills one technical row of a leaderboard detail list with the piece number, the cut weight with
 * the product's unit suffix, and the cut as a percentage of the expected cut, colored by outcome.
 * The base class then toggles the separator.
 */
using Recipes.Scoring;
using TMPro;
using UnityEngine;

namespace CS.GUI
{
    public class GUILeaderboardTechnicalDetailElement : GUILeaderboardsSummaryDetailElementBase
    {
        public override void SetData(int counter, ProductDetailedScore detailData, bool notLast = false)
        {
            SetData(counter, detailData.TechnicalDetails, GUILeaderboardsSummary.GetProductSuffix(detailData.ProductID));
            base.SetData(counter, detailData, notLast);
        }

        private void SetData(int counter, ProductDetailedTechnicalScore detailData, string suffix)
        {
            pieceText.text = "#" + counter;
            pieceValueText.text = (int)detailData.CutInGrams + suffix;
            // Truncates toward zero, e.g. a cut of 45 against an expected 50 gives 90; an expected
            // cut of zero or less shows 100.
            int percent = detailData.ExpectedCut > 0 ? (int)(((float)detailData.CutInGrams / (float)detailData.ExpectedCut ) * 100) : 100;
            scorePercentageText.text = string.Format("{0}%", percent);
            scorePercentageText.color = GetColorFromScoreType(detailData.ScoreOutcomeType);
        }
    }
}
