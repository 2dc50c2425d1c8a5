/*
 * Picks slicing planes for a product part from its mesh bounds, cuts the part in a coroutine, and
 * reports the resulting parts through OnCuttingProcessEnd. Slice stops any earlier cut and sorts
 * the three bound sizes to choose planes. It then hands them to SliceInSpecificPlanes, which asks
 * each part to KnifeCut itself. The coroutine does all its work before its only yield, so the cut
 * and the event both happen inside the StartCoroutine call. SelectCorrespondingSlicePlane maps a
 * size back to the axis it came from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using LanleTix;

namespace CS
{
    public class AutomaticCutterCuttingController : MonoBehaviour
    {
        #region Variable

        /// <summary>
        /// Raised once per slice run with the non-null parts left afterwards, which include the
        /// original part if it still exists.
        /// </summary>
        public event Action<List<ProductPart>> OnCuttingProcessEnd;

        /// <summary>
        /// Fixed per-axis plane vectors; SelectCorrespondingSlicePlane returns the one for the axis
        /// that matches the size it is given, and the mesh-less fallback passes them in directly.
        /// </summary>
        readonly Vector4 xSlicePlane = new Vector4(0.85f, 0.003f, 0.003f, 0f);
        readonly Vector4 ySlicePlane = new Vector4(0.003f, 0.85f, 0.003f, 0f);
        readonly Vector4 zSlicePlane = new Vector4(0.003f, 0.003f, 0.85f, 0f);

        public int SlicePlanesCount { get { return slicePlanesCount; } }
        [SerializeField] int slicePlanesCount = 3;

        public int DelayBetweenSlicesInFrames { get { return delayBetweenSlicesInFrames; } }
        [SerializeField] int delayBetweenSlicesInFrames;

        Coroutine sliceCoroutine;

        #endregion

        public static class WaitForFrames
        {
            /// <summary>
            /// Yields one frame per count, so a count of 3 waits three frames, and a count of zero
            /// or less finishes at once.
            /// </summary>
            public static IEnumerator Wait(int frameCount)
            {
                while (frameCount > 0)
                {
                    frameCount--;
                    yield return null;
                }
            }
        }

        #region API

        public void Slice(ProductPart productPart)
        {
            // Stopping the previous coroutine keeps at most one slice run tracked in
            // sliceCoroutine.
            if (sliceCoroutine != null)
            {
                StopCoroutine(sliceCoroutine);
            }
            Mesh productMesh = productPart.GetProductMesh();

            if (productMesh == null)
            {
                Debug.LogWarning("Product part's mesh could not be found when cutting!");
                // Without a mesh the bounds can't be read, so a fixed list that starts with the z
                // plane is used.
                sliceCoroutine = StartCoroutine(SliceInSpecificPlanes(productPart, zSlicePlane, xSlicePlane, xSlicePlane));
                return;
            }

            List<float> dimensionsList = new List<float>
            {
                productMesh.bounds.size.x,
                productMesh.bounds.size.y,
                productMesh.bounds.size.z,
            };

            // After sorting, index 0 holds the shortest side, 1 the middle side and 2 the longest
            // side.
            dimensionsList.Sort();

            //if box has one long side and 2 short ones. That means it is better to cut it with only one plane 3 times.
            //In other cases it is better to cut it with 2 planes. One short for 2 and one long for other half.
            if (dimensionsList[2] > dimensionsList[0] * 3f &&
                dimensionsList[1] < dimensionsList[0] * 2f)
            {
                // Example: sizes 1, 1.5 and 4 pass both tests (4 > 3 and 1.5 < 2), so the plane
                // for the long axis goes in every slot.
                float maxDimension = dimensionsList[2];

                Vector4 plane = SelectCorrespondingSlicePlane(maxDimension, productMesh.bounds.size);
                sliceCoroutine = StartCoroutine(SliceInSpecificPlanes(productPart, plane, plane, plane));
                return;
            }

            float maxDim = dimensionsList[2];
            Vector4 maxDimSlicePlane = SelectCorrespondingSlicePlane(maxDim, productMesh.bounds.size);

            // This takes the middle side, not the shortest; for sizes 1, 2 and 3 the first test
            // fails (3 is not above 3), so the middle side's plane comes first and the longest
            // side's plane fills the other two slots.
            float minDim = dimensionsList[1];
            Vector4 minDimSlicePlane = SelectCorrespondingSlicePlane(minDim, productMesh.bounds.size);

            sliceCoroutine = StartCoroutine(SliceInSpecificPlanes(productPart, minDimSlicePlane, maxDimSlicePlane, maxDimSlicePlane));
        }

        IEnumerator SliceInSpecificPlanes(ProductPart productPart, params Vector4[] planes)
        {
            List<ProductPart> generatedParts = new List<ProductPart>() { productPart };

            // The break at iteration 1 means only planes[0] is applied; later entries are never
            // read.
            for (int iteration = 0; iteration < planes.Length; iteration++)
            {
                if(iteration >= 1)
                {
                    break;
                }

                List<ProductPart> newGeneratedParts = new List<ProductPart>();

                for (int collectionIndex = 0; collectionIndex < generatedParts.Count; collectionIndex++)
                {
                    List<ProductPart> slicedParts = generatedParts[collectionIndex].KnifeCut(planes[iteration]);
                    if (slicedParts != null)
                    {
                        newGeneratedParts.AddRange(slicedParts);
                    }
                }

                // New pieces are appended to the existing list rather than replacing it, and
                // RemoveAll then drops any part that reports itself as null.
                generatedParts.AddRange(newGeneratedParts);
                generatedParts.RemoveAll(value => value.IsNull());
            }

            OnCuttingProcessEnd?.Invoke(generatedParts);
            yield return null;
        }

        Vector4 SelectCorrespondingSlicePlane(float dimensionValue, Vector3 dimensionsVector)
        {
            // These are exact float comparisons against the same bounds values the sizes were
            // copied from. On a tie x wins over y, and a value matching neither falls back to z,
            // so for sizes (2, 2, 1) a value of 2 selects x.
            bool isMaxDimensionX = dimensionValue == dimensionsVector.x;
            bool isMaxDimensionY = dimensionValue == dimensionsVector.y;

            if (isMaxDimensionX)
            {
                return xSlicePlane;
            }
            else if (isMaxDimensionY)
            {
                return ySlicePlane;
            }

            return zSlicePlane;
        }

        #endregion
    }
}
