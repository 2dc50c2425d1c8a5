/*
 * Single entry point that slices a part into roughly slicesCount pieces with the axis-based slicer
 * and a 1.2 minimum axis ratio.
 */
using System.Collections.Generic;

public class ProductSlicingFacade
{
    const float DEFAULT_AXIS_MINIMUM_RATIO = 1.2f;

    public static List<ProductPart> SliceForNiceEating(ProductPart productPart, int slicesCount)
    {
        BaseProductSlicer slicer = new AxisBasedProductSlicer(DEFAULT_AXIS_MINIMUM_RATIO);

        return slicer.Slice(productPart, slicesCount);
    }
}
