/*
 * Thermal detail window. For each scored piece, it turns every thermal score into a goodness type,
 * a whole percentage and an outcome, then spawns one row, numbered from 1, that presents that
 * list.
 */
using System;
using System.Collections.Generic;
using Recipes.Scoring;
using UnityEngine;

namespace CS.GUI
{
    class GUILeaderboardsSummaryThermalDetails : GUILeaderboardsSummaryDetailBase
    {
        public override void SetData(List<ProductDetailedScore> data, GameObject parentToSpawnInto)
        {
            // Nothing is spawned without a prefab or parent.
            if (spawnPrefab == null || parentToSpawnInto == null)
            {
                return;
            }

            for (int i = 0; i < data.Count; i++)
            {
                CreateSingleElement(i, data[i], parentToSpawnInto);
            }

            base.SetData(data, parentToSpawnInto);
        }

        private void CreateSingleElement(int index, ProductDetailedScore productDetailScore, GameObject parentToSpawnInto)
        {
            List<Tuple<GoodnesType, int, ProductScoreOutcomeType>> productThermalDetails = new List<Tuple<GoodnesType, int, ProductScoreOutcomeType>>();
            foreach (ThermalsReceivedScore thermalScore in productDetailScore.ThermalDetails.Thermals)
            {
                // Truncates, so a value of 0.856 becomes 85.
                int thermalPercentageScore = (int)(thermalScore.Value * 100);
                productThermalDetails.Add(new Tuple<GoodnesType, int, ProductScoreOutcomeType>(thermalScore.Key, thermalPercentageScore, thermalScore.ScoreOutcomeType));
            }

            var thermalDetailElement = Instantiate(spawnPrefab, parentToSpawnInto.transform).GetComponent<GUILeaderboardsSummaryThermalDetailsElement>();

            // A prefab lacking the row component is left spawned but empty.
            if (thermalDetailElement != null)
            {
                thermalDetailElement.Present(index + 1, productThermalDetails);
            }
        }
    }
}
