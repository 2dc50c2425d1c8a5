/*
 * Links solid products to their sliced forms using an aggregated list of data cells. One method
 * looks up by the solid id and returns the matching cell; the other checks whether an id appears
 * on the sliced side.
 */
using System.Collections.Generic;
using Configuration;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiSlicedProductsConfigurationNode))]
    public class SushiSlicedProductsConfiguration
    {
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<SushiSlicedProductsConfigurationNode.SushiSlicedProductDataCell> SlicedProductsDataCells { get; set; } = new();

        public bool IsProductValidForCutting(int productID, out SushiSlicedProductsConfigurationNode.SushiSlicedProductDataCell matchingProductDataCell)
        {
            // List.Find returns the first cell whose solid id matches, or null if none does.
            matchingProductDataCell = this.SlicedProductsDataCells.Find(x => x.SolidProductID == productID);
            return matchingProductDataCell != null;
        }

        public bool IsMatchingProduct(int productID)
        {
            // A linear scan, true on the first cell whose sliced id equals the product.
            foreach(SushiSlicedProductsConfigurationNode.SushiSlicedProductDataCell slicedProductsDataCell in this.SlicedProductsDataCells)
            {
                if (slicedProductsDataCell.SlicedProductID == productID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
