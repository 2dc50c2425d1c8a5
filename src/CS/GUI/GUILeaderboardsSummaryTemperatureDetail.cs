/*
 * Temperature detail window: shows the expected temperature as the title value and spawns one
 * temperature row per scored piece.
 */
using System.Collections.Generic;
using System.Linq;
using Recipes.Scoring;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    class GUILeaderboardsSummaryTemperatureDetail : GUILeaderboardsSummaryDetailBase
    {
        public override string GetTitleValue(List<ProductDetailedScore> singleData)
        {
            var data = singleData.FirstOrDefault();
            if (data != null)
            {
                // An expected temperature of zero counts as unset and yields the base empty
                // string, so the panel hides the title value.
                if (data.TemperatureDetails.ExpectedTemperature == 0)
                {
                    return base.GetTitleValue(singleData);
                }

                // Truncated to whole degrees, e.g. 180.7 shows as 180 followed by the Celsius
                // sign.
                return ((int)data.TemperatureDetails.ExpectedTemperature) + SpecialSigns.CelsiusTemperature;
            }

            return "";
        }


        public override void SetData(List<ProductDetailedScore> data, GameObject parentToSpawnInto)
        {
            int i = 0;
            foreach (var item in data)
            {
                // Rows are numbered from 1, with the separator on every row but the last; the
                // prefab must carry the temperature row component.
                Instantiate(spawnPrefab, parentToSpawnInto.transform).GetComponent<GUILeaderboardsSummaryTemperatureDetailsElement>().SetData(i + 1, item, i < data.Count  - 1);
                i++;
            }

            base.SetData(data, parentToSpawnInto);
        }
    }
}
