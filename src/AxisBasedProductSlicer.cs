/*
 * Splits a product part into pieces by repeated single knife cuts, breadth first. Slice queues the
 * starting part, cuts each dequeued part through its bounds center across its longest axis, and
 * requeues the pieces until the target count is reached or no part can be cut. The axis comes from
 * the mesh bounds, gets random jitter from the base class, and is turned into a world-space normal
 * for the cut.
 */
using System.Collections.Generic;
using UnityEngine;

public class AxisBasedProductSlicer : BaseProductSlicer
{
    float AxisSliceMinimumValuesRatio { get; set; }

    public AxisBasedProductSlicer(float axisSliceMinimumRatio)
    {
        AxisSliceMinimumValuesRatio = axisSliceMinimumRatio;
    }

    public override List<ProductPart> Slice(ProductPart productPart, int slicesCount)
    {
        List<ProductPart> productParts = new List<ProductPart>();

        Queue<ProductPart> queue = new Queue<ProductPart>();
        queue.Enqueue(productPart);

        // The count is checked only between cuts, so the result can exceed slicesCount: with a
        // target of 3, two cuts of two pieces each leave four entries. Parts that cannot be split
        // yield nothing, so the queue can drain early.
        while (queue.Count > 0 && productParts.Count < slicesCount)
        {
            ProductPart currentProductPart = queue.Dequeue();

            foreach (var slicedPart in SliceSingleProduct(currentProductPart))
            {
                productParts.Add(slicedPart);

                queue.Enqueue(slicedPart);
            }
        }

        // With Unity's overloaded equality this also drops entries whose objects have been
        // destroyed, not only real null references.
        productParts.RemoveAll(part => part == null);

        ProcessSlicedProductParts(productParts);

        return productParts;
    }

    private List<ProductPart> SliceSingleProduct(ProductPart productPart)
    {
        if (!CanSplitProduct(productPart))
        {
            return new List<ProductPart>();
        }

        List<ProductPart> generatedProductParts = new List<ProductPart>();

        Transform partTransform = productPart.transform;
        // Size comes from the mesh's own bounds, so the chosen axis is in the part's local space
        // and TransformDirection turns it into a world normal; the center comes from the
        // renderer's world bounds and becomes the plane point.
        Bounds localBounds = GetWorldPositionedLocalBounds(productPart);

        Vector3 meshSlicingAxis = DetermineMeshSlicingAxis(localBounds);
        meshSlicingAxis = ApplyMinimalNoiseToNormalizedVector(meshSlicingAxis).normalized;
        Vector3 planeNormal = partTransform.TransformDirection(meshSlicingAxis);
        Vector3 planePoint = localBounds.center;

        Vector4 slicingPlaneInLocalSpace = productPart.Sliceable.GetPlaneInLocalSpace(planePoint, planeNormal);

        generatedProductParts.AddRange(productPart.KnifeCut(slicingPlaneInLocalSpace));

        return generatedProductParts;
    }

    private Bounds GetWorldPositionedLocalBounds(ProductPart productPart)
    {
        Bounds localBounds = new Bounds();

        // With neither a mesh filter nor a skinned renderer, the default zero-size bounds at the
        // origin is returned.
        if (productPart.meshFilter != null)
        {
            localBounds = productPart.meshFilter.sharedMesh.bounds;
            localBounds.center = productPart.myRenderer.bounds.center; // Placing the mesh local center in the world space.
        }
        else if (productPart.myRenderer is SkinnedMeshRenderer)
        {
            SkinnedMeshRenderer skinnedMesh = (SkinnedMeshRenderer)productPart.myRenderer;
            Mesh baked = new Mesh();

            // The skinned mesh is baked to read the bounds of its current pose; the temporary mesh
            // is destroyed immediately so it is not left behind.
            skinnedMesh.BakeMesh(baked);
            localBounds = baked.bounds;
            localBounds.center = skinnedMesh.bounds.center; // Placing the mesh local center in the world space.

            GameObject.DestroyImmediate(baked);
        }

        return localBounds;
    }

    bool CanSplitProduct(ProductPart productPart)
    {
        // A part needs at least twice maxMinCutQ: with maxMinCutQ 5, a Quantity of 9 is refused
        // and 10 is accepted.
        return productPart.Quantity >= productPart.stats.maxMinCutQ * 2;
    }

    // The slicing axis is the greatest axis (x/y/z).
    // If no axis exceeds both others by the minimum ratio,
    // the plain greatest axis is used.
    Vector3 DetermineMeshSlicingAxis(Bounds bounds)
    {
        Vector3 sliceAxis;
        if (TryGetBestSliceAxisUsingRatio(bounds, out sliceAxis))
        {
            return sliceAxis;
        }

        float xSize = bounds.size.x;
        float ySize = bounds.size.y;
        float zSize = bounds.size.z;

        // Strict comparisons send ties to the last case, so sizes 2, 2, 1 return forward.
        if (xSize > ySize && xSize > zSize)
        {
            return Vector3.right;
        }

        if (ySize > xSize && ySize > zSize)
        {
            return Vector3.up;
        }

        return Vector3.forward;
    }

    bool TryGetBestSliceAxisUsingRatio(Bounds bounds, out Vector3 sliceAxis)
    {
        sliceAxis = Vector3.zero;

        float xSize = bounds.size.x;
        float ySize = bounds.size.y;
        float zSize = bounds.size.z;

        if (IsValueGreaterThanOthersByRatio(xSize, new[] { ySize, zSize }))
        {
            sliceAxis = Vector3.right;
        }
        else if (IsValueGreaterThanOthersByRatio(ySize, new[] { xSize, zSize }))
        {
            sliceAxis = Vector3.up;
        }
        else if (IsValueGreaterThanOthersByRatio(zSize, new[] { xSize, ySize }))
        {
            sliceAxis = Vector3.forward;
        }

        return sliceAxis != Vector3.zero;
    }

    /// <summary>
    /// With ratio 1.2, sizes 3, 2, 1 pick x since 3/2 = 1.5 and 3/1 = 3, while sizes 2, 1.8, 1 fail
    /// every check (2/1.8 is about 1.11) and fall back. A zero divisor yields infinity or NaN,
    /// neither of which is below the ratio, so it passes.
    /// </summary>
    bool IsValueGreaterThanOthersByRatio(float valueToCheck, params float[] otherValues)
    {
        for (int i = 0; i < otherValues.Length; i++)
        {
            if (valueToCheck / otherValues[i] < AxisSliceMinimumValuesRatio)
            {
                return false;
            }
        }

        return true;
    }
}
