/*
 * A soft mask reports whether it is alive and masking, hands out replacement materials that
 * callers release, and updates a transform's children.
 */
using UnityEngine;

namespace SoftMasking {
    public interface ISoftMask {
        bool isAlive { get; }

        bool isMaskingEnabled { get; }

        Material GetReplacement(Material original);

        void ReleaseReplacement(Material replacement);

        void UpdateTransformChildren(Transform transform);
    }
}
