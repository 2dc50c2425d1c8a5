/*
 * Estimates how finely product parts can be cut, using a minimum piece weight from a serialized
 * per-ID table and otherwise the part's own maxMinCutQ stat. The controller sums the estimates to
 * size its timing and uses CanSlice to decide whether a piece goes back for another cut.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Consumption
{
    [Serializable]
    public class ProductPartSlicingHelper
    {
        [SerializeField] private List<ProductPartWeightData> productPartWeightDataCollection;
        
        public bool CanSlice(ProductPart productPart)
        {
            float minimumProductPartWeight = GetProductPartMinimumWeight(productPart);
            // A part is cuttable only if it holds at least two minimum pieces: with minimum 10,
            // quantity 25 passes and 15 does not.
            return productPart.Quantity >= minimumProductPartWeight * 2.0f;
        }
        
        public int GetEstimatedNumberOfSlices(ProductPart productPart)
        {
            float minimumProductPartWeight = GetProductPartMinimumWeight(productPart);
            // Floors quantity over the minimum, so 25 / 10 gives 2 slices and anything under 10
            // gives 0.
            return Mathf.FloorToInt(productPart.Quantity / minimumProductPartWeight);
        }

        public int GetEstimatedNumberOfSlices(List<ProductPart> productParts)
        {
            int estimatedNumberOfSlices = 0;

            foreach (ProductPart productPart in productParts)
            {
                estimatedNumberOfSlices += GetEstimatedNumberOfSlices(productPart);
            }

            return estimatedNumberOfSlices;
        }
        
        private float GetProductPartMinimumWeight(ProductPart productPart)
        {
            // The first entry with a matching ID wins.
            for (int i = 0; i < productPartWeightDataCollection.Count; i++)
            {
                if (productPartWeightDataCollection[i].ProductPartId == productPart.ID)
                {
                    return productPartWeightDataCollection[i].MinimumWeight;
                }
            }

            return productPart.stats.maxMinCutQ;
        }

        [Serializable]
        private class ProductPartWeightData
        {
            [SerializeField] private int productPartId;
            [SerializeField] private float minimumWeight;

            public int ProductPartId => productPartId;
            public float MinimumWeight => minimumWeight;
        }
    }
}
