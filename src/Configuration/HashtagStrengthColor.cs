/*
 * Serializable mapping from an integer strength to a Color.
 */
using UnityEngine;

namespace Configuration {
    [System.Serializable]
    public struct HashtagStrengthColor
    {
        public int Strength;
        public Color Color;
    }
}
