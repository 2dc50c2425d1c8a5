/*
 * Shared base for product slicers: subclasses implement Slice and can use a pass that drops null
 * entries from the result list and a helper that jitters a direction vector.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseProductSlicer
{
    const float VECTOR_NOISE_MAGNITUDE = 0.1f;

    public abstract List<ProductPart> Slice(ProductPart productPart, int slicesCount);

    float AxisSliceMinimumValuesRatio { get; set; }
      
    protected void ProcessSlicedProductParts(List<ProductPart> slicedProductParts)
    {
        // Stepping i back after RemoveAt keeps the element that shifts into slot i from being
        // skipped.
        for (int i = 0; i < slicedProductParts.Count; i++)
        {
            ProductPart productPart = slicedProductParts[i];
            if (productPart == null)
            {
                slicedProductParts.RemoveAt(i);
                i--;

                if(productPart != null && !productPart.isActiveAndEnabled) // Prevent double-destroy of the same gameObject
                {
                    GameObject.Destroy(productPart.gameObject);
                }
            }
        }
    }

    protected Vector3 ApplyMinimalNoiseToNormalizedVector(Vector3 vector)
    {
        // Each component moves by up to 0.1 either way, so the result is no longer unit length.
        vector.x += Random.Range(-VECTOR_NOISE_MAGNITUDE, VECTOR_NOISE_MAGNITUDE);
        vector.y += Random.Range(-VECTOR_NOISE_MAGNITUDE, VECTOR_NOISE_MAGNITUDE);
        vector.z += Random.Range(-VECTOR_NOISE_MAGNITUDE, VECTOR_NOISE_MAGNITUDE);

        return vector;
    }
}
