/*
 * Shared fields and helpers for one row of a detail window: text fields for piece, value and
 * percentage, the outcome colors and an optional separator.
 */
using Recipes.Scoring;
using TMPro;
using UnityEngine;

namespace CS.GUI
{
    public abstract class GUILeaderboardsSummaryDetailElementBase : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI pieceText = default;
        [SerializeField] protected TextMeshProUGUI pieceValueText = default;
        [SerializeField] protected TextMeshProUGUI scorePercentageText = default;
        [SerializeField] protected Color[] textColors = default;
        [SerializeField] protected GameObject Separator = default;

        /// <summary>
        /// The separator is active exactly when the flag is true, and the detail windows pass true
        /// for every row except the last.
        /// </summary>
        public virtual void SetData(int counter, ProductDetailedScore detailData, bool isLast = false)
        {
            if (Separator != null)
            {
                Separator.SetActive(isLast);
            }
        }

        /// <summary>
        /// Perfect, Good and Bad map to textColors entries 0, 1 and 2, so the array needs at least
        /// three entries. Any other outcome stays white.
        /// </summary>
        protected Color GetColorFromScoreType(ProductScoreOutcomeType scoreType)
        {
            Color color = Color.white;
            switch (scoreType)
            {
                case ProductScoreOutcomeType.Perfect:
                    color = textColors[0];
                    break;
                case ProductScoreOutcomeType.Good:
                    color = textColors[1];
                    break;
                case ProductScoreOutcomeType.Bad:
                    color = textColors[2];
                    break;
            }

            return color;
        }
    }
}
