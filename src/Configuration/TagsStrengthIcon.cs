/*
 * Serializable mapping from an integer strength to a Sprite icon.
 */
using UnityEngine;

namespace Configuration {
    [System.Serializable]
    public struct TagsStrengthIcon {
        public int Strength;
        public Sprite Icon;
    }
}
