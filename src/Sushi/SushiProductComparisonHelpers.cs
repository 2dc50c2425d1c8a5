/*
 * Decides whether two sushi product parts count as alike. They must share an ID, have the same
 * dominating thermal goodness type with values under 50 apart, and have matching tempura state.
 * TryFindSimilarProduct applies all three tests to a list and returns the first hit in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public static class SushiProductComparisonHelpers
    {
        public static bool TryFindSimilarProduct(ProductPart templatePart, IReadOnlyList<ProductPart> parts, out ProductPart resultPart)
        {
            // The template's tempura component and dominating goodness are read once, outside the
            // loop.
            var templatePartTempura = templatePart.GetComponent<SushiProductTempura>();
            var dominatingGoodness = templatePart.stats.thermalGoodness.GetDominatingThermalGoodness();
            for (var i = 0; i < parts.Count; i++)
            {
                var currentPart = parts[i];
                if (currentPart.ID == templatePart.ID && HaveSameThermals(dominatingGoodness, currentPart) && HaveSameTempura(templatePartTempura, currentPart))
                {
                    resultPart = currentPart;
                    return true;
                }
            }
                
            resultPart = null;
            return false;
        }
        
        public static bool HaveSameThermals(ProductPart pp1, ProductPart pp2)
        {
            return HaveSameThermals(pp1.stats.thermalGoodness.GetDominatingThermalGoodness(), pp2);
        }

        public static bool HaveSameThermals(KeyValuePair<GoodnesType, float> dominatingGoodness, ProductPart pp2)
        {
            var otherDominatingGoodness = pp2.stats.thermalGoodness.GetDominatingThermalGoodness();
            // The limit is strict: values 120 and 165 match, but 120 and 170 do not. Different
            // goodness types never match.
            return dominatingGoodness.Key == otherDominatingGoodness.Key && Mathf.Abs(dominatingGoodness.Value - otherDominatingGoodness.Value) < 50f;
        }

        public static bool HaveSameTempura(ProductPart pp1, ProductPart pp2)
        {
            return HaveSameTempura(pp1.GetComponent<SushiProductTempura>(), pp2);
        }

        public static bool HaveSameTempura(SushiProductTempura tempura, ProductPart pp2)
        {
            var tempura2 = pp2.GetComponent<SushiProductTempura>();
            var isParent1Null = tempura == null;
            var isParent2Null = tempura2 == null;
            // Two parts without the tempura component match, and one with it and one without never
            // do. Otherwise their HasTempura flags decide.
            if (isParent1Null && isParent2Null)
            {
                return true;
            }
            else if (isParent1Null != isParent2Null)
            {
                return false;
            }
          
            return tempura.HasTempura == tempura2.HasTempura;
        }
    }
}
