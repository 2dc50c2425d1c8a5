using UnityEngine;
using System.Collections.Generic;

namespace DranoRia.MuffinSlicer {
    /// <summary>
    /// handleSlice receives both the new pieces and the original, so one handler can deal with all
    /// of them together after a slice.
    /// </summary>
    public interface ISliceHandler {

        /**
         * Decide what to do with the two or more GameObjects that are instantiated to replace
         * the original GameOjbect in the scene. The result list is the entire hierarchy under the original
         * object, just like if you had called `GameObject.Instantiate()` on the original.
         */
        void handleSlice(GameObject[] results, GameObject original);

        /**
         * If this slice handler wants to produce a clone hierarchy where alternating levels are duplicated,
         * return true.
         */
        bool cloneAlternate(Dictionary<string, bool> hierarchyPresence);

    }
}
