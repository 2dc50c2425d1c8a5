/*
 * Sliceable object: it turns a position and a normal into a local-space Vector4 plane, then slices
 * along that plane and returns a list of GameObjects, optionally as a mixed cut. CutCount can be
 * read and written.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DranoRia.MuffinSlicer {
    public interface ISliceable {

        int CutCount { get; set; }

        Vector4 GetPlaneInLocalSpace(Vector3 position, Vector3 normal);

        /**
         * Do the slicing operation.
         */
        List<GameObject> Slice(Vector4 planeInLocalSpace, bool mixCut = false);
    }
}
