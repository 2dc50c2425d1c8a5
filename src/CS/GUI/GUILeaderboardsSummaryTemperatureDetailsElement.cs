/*
 * Fills one temperature row with the piece number, the measured temperature in whole degrees, and
 * its percentage of the expected temperature colored by outcome. The base class then toggles the
 * separator.
 */
using Recipes.Scoring;
using TMPro;

namespace CS.GUI
{
    public class GUILeaderboardsSummaryTemperatureDetailsElement : GUILeaderboardsSummaryDetailElementBase
    {
        public override void SetData(int counter, ProductDetailedScore detailData, bool notLast = false)
        {
            SetData(counter, detailData.TemperatureDetails);
            base.SetData(counter, detailData, notLast);
        }

        private void SetData(int counter, ProductDetailedTemperatureScore detailData)
        {
            pieceText.text = "#" + counter;
            pieceValueText.text = (int)detailData.Temperature + "°C";
            // E.g. 180 measured against 200 expected gives 90; an expected value of zero or less
            // shows 100.
            int percent = detailData.ExpectedTemperature > 0 ? (int)(((float)detailData.Temperature / (float)detailData.ExpectedTemperature ) * 100) : 100;
            scorePercentageText.text = string.Format("{0}%", percent);
            scorePercentageText.color = GetColorFromScoreType(detailData.ScoreOutcomeType);
        }
    }
}
