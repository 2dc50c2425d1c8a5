/*
 * Pairs a movable object with its bounds as a single value type.
 */
using UnityEngine;

namespace Spawnpoints {
    public struct MovableBounds {
        public IMovable movable;
        public Bounds bounds;
    }
}
