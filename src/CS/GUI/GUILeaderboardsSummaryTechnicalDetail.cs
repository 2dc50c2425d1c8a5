/*
 * Technical detail window. The title value shows the expected cut, and the subtitle compares the
 * summed quantity of all pieces with the expected amount, colored by how close they are. SetData
 * spawns one technical row per piece.
 */
using System.Collections.Generic;
using System.Linq;
using Recipes.Scoring;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    class GUILeaderboardsSummaryTechnicalDetail : GUILeaderboardsSummaryDetailBase
    {
        [SerializeField] protected string TotalKey = default;
        [SerializeField] private PercentageColorEntry[] subTitleColors = default;

        /// <summary>
        /// The key is a ratio threshold and the value is the subtitle color used up to that
        /// threshold.
        /// </summary>
        [System.Serializable]
        private class PercentageColorEntry : SerializablePair<float, Color>
        {
        }

        /// <summary>
        /// Always non-empty, so the panel always shows the subtitle row for this window.
        /// </summary>
        public override string SubTitle
        {
            get
            {
                return Localization.Get(TotalKey) + " / " + Localization.Get(subTitleKey);
            }
        }

        public override string GetTitleValue(List<ProductDetailedScore> singleData)
        {
            var data = singleData.FirstOrDefault();
            if (data != null)
            {
                // Falls back to the expected amount of the product type when the expected cut is
                // zero.
                return (data.TechnicalDetails.ExpectedCut != 0 ? data.TechnicalDetails.ExpectedCut : data.TechnicalDetails.ExpectedAmountOfProductTypeInComponent)
                    + " " + GUILeaderboardsSummary.GetProductSuffix(data.ProductID);
            }

            return "";
        }

        public override string GetSubTitleValue(List<ProductDetailedScore> singleData, out Color textColor)
        {
            textColor = Color.clear;
            var data = singleData.FirstOrDefault();
            if (data != null)
            {
                var totalGrams = singleData.Sum(item => item.ProductQuantity);
                // Divides the smaller of total and expected by the larger, so too much and too
                // little by the same factor get the same color.
                textColor = GetSubTtitleColor(totalGrams > data.TechnicalDetails.ExpectedAmountOfProductTypeInComponent ? data.TechnicalDetails.ExpectedAmountOfProductTypeInComponent / totalGrams : totalGrams / data.TechnicalDetails.ExpectedAmountOfProductTypeInComponent);
                return totalGrams + "/" + data.TechnicalDetails.ExpectedAmountOfProductTypeInComponent + " " + GUILeaderboardsSummary.GetProductSuffix(data.ProductID);
            }

            return "";
        }

        /// <summary>
        /// Returns the first entry whose key is at or above the ratio, so entries must be in
        /// ascending key order. E.g. keys 0.5, 0.9 and 1.0 with a ratio of 0.7 pick the second
        /// entry. No match gives Color.clear.
        /// </summary>
        private Color GetSubTtitleColor(float ratio)
        {
            for (int i = 0; i < subTitleColors.Length; i++)
            {
                if (subTitleColors[i].Key >= ratio)
                {
                    return  subTitleColors[i].Value;
                }
            }

            return Color.clear;
        }

        /// <summary>
        /// Rows are numbered from 1. The flag is true for every row but the last, which turns the
        /// separator off on the final row. The prefab must carry the technical row component,
        /// because the GetComponent result is used directly.
        /// </summary>
        public override void SetData(List<ProductDetailedScore> data, GameObject parentToSpawnInto)
        {
            int i = 0;
            foreach (var item in data)
            {
                Instantiate(spawnPrefab, parentToSpawnInto.transform).GetComponent<GUILeaderboardTechnicalDetailElement>().SetData(i + 1, item, i < data.Count  - 1);
                i++;
            }

            base.SetData(data, parentToSpawnInto);
        }
    }
}
