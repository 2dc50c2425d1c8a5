/*
 * Builds the flavour breakdown window. It gathers the taste entries of every scored piece and
 * merges those with the same product ID into one averaged record. It then sorts the records by
 * average from highest to lowest and spawns one row per record under the given parent. The nested
 * record keeps every value and outcome it receives, so the average and the unwanted flag reflect
 * all merged pieces.
 */
using System.Collections.Generic;
using Recipes.Scoring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    class GUILeaderboardsSummaryFlavoursDetails : GUILeaderboardsSummaryDetailBase
    {
        public override void SetData(List<ProductDetailedScore> data, GameObject parentToSpawnInto)
        {
            // With no prefab or parent, nothing is spawned and the base call is skipped.
            if (spawnPrefab == null || parentToSpawnInto == null)
            {
                return;
            }

            foreach (FlavourData productFlavourData in GetFlavourDataCollection(data))
            {
                CreateSingleElement(productFlavourData, parentToSpawnInto);
            }

            base.SetData(data, parentToSpawnInto);
        }

        private void CreateSingleElement(FlavourData productFlavourData, GameObject parentToSpawnInto)
        {
            // The icon and name key come from the product group registered for the taste's product
            // ID in the ProductsManager singleton.
            var flavourIcon = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productFlavourData.ProductID).icon;
            string flavourNameLocalizationKey = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductNameLocalizationKey(productFlavourData.ProductID);

            var flavourDetailsElement = Instantiate(spawnPrefab, parentToSpawnInto.transform).GetComponent<GUILeaderboardsSummaryFlavoursDetailsElement>();

            // A prefab lacking the element component is still instantiated but is left unfilled.
            if (flavourDetailsElement != null)
            {
                flavourDetailsElement.Present(
                        flavourIcon,
                        flavourNameLocalizationKey,
                        productFlavourData.IsUnwanted,
                        (int) productFlavourData.AverateValuePercentage
                );
            }
        }

        /// <summary>
        /// Makes one merging pass per scored piece, then sorts once.
        /// </summary>
        private List<FlavourData> GetFlavourDataCollection(List<ProductDetailedScore> data)
        {
            var resultList = new List<FlavourData>();

            foreach (ProductDetailedScore productDetailedScore in data)
            {
                InsertFlavourData(resultList, productDetailedScore.TasteDetails);
            }

            // The comparer swaps its arguments to sort in descending order. Records with equal
            // averages have no guaranteed order, because List.Sort is not stable.
            resultList.Sort(ProductFlavourDataDescendingComparer);

            return resultList;
        }

        private void InsertFlavourData(List<FlavourData> insertionList, ProductDetailedTasteScore productDetailedTasteScore)
        {
            foreach (var taste in productDetailedTasteScore.Tastes)
            {
                // Linear search over the list built so far, so the cost of merging grows with the
                // number of distinct flavours.
                var existingFlavourData = insertionList.Find(productFlavourData => (productFlavourData.ProductID == taste.Key));

                if (existingFlavourData != null)
                {
                    // Example: a flavour scored 1.0 on one piece and 0.5 on another ends up as a
                    // single record with an average of 0.75.
                    existingFlavourData.AddValue(taste.Value, taste.ScoreOutcomeType);
                }
                else
                {
                    insertionList.Add(new FlavourData(taste.Key, taste.Value, taste.ScoreOutcomeType));
                }
            }
        }

        private int ProductFlavourDataDescendingComparer(FlavourData first, FlavourData second)
        {
            return second.AverateValue.CompareTo(first.AverateValue);
        }

        /// <summary>
        /// Aggregate of one flavour across pieces. The constructor stores the first value, so the
        /// count used for averaging is never zero.
        /// </summary>
        private class FlavourData
        {
            public int ProductID {get; private set;}
            public float AverateValue {get; private set;}
            /// <summary>
            /// An average of 0.75 reads as 75 here; the caller truncates it to an int.
            /// </summary>
            public float AverateValuePercentage
            {
                get
                {
                    return AverateValue * 100;
                }
            }
            /// <summary>
            /// True as soon as any merged piece reported Unwanted for this flavour, even if the
            /// others did not.
            /// </summary>
            public bool IsUnwanted {
                get
                {
                    return ScoreOutcomeTypes.Contains(ProductScoreOutcomeType.Unwanted);
                }
            }
            private List<float> FlavourValues {get; set;}
            private List<ProductScoreOutcomeType> ScoreOutcomeTypes {get; set;}

            public FlavourData(int productID, float flavourValue, ProductScoreOutcomeType scoreType)
            {
                ProductID = productID;
                FlavourValues = new List<float>(){flavourValue};
                ScoreOutcomeTypes = new List<ProductScoreOutcomeType>(){scoreType};
                UpdateAverageValue();
            }

            public void AddValue(float flavourValue, ProductScoreOutcomeType scoreType)
            {
                FlavourValues.Add(flavourValue);
                ScoreOutcomeTypes.Add(scoreType);
                UpdateAverageValue();
            }

            /// <summary>
            /// Recomputes from the full list on each add rather than keeping a running sum.
            /// </summary>
            private void UpdateAverageValue()
            {
                float accumulatedValue = 0;

                foreach (float flavourValue in FlavourValues)
                {
                    accumulatedValue += flavourValue;
                }

                AverateValue = accumulatedValue / FlavourValues.Count;
            }
        }
    }
}
