/*
 * Serializable snapshot of a 2D local position and a 2D local scale.
 */
using UnityEngine;

namespace CS.GUI {
    [System.Serializable]
    public struct RectTransformData
    {
        public Vector2 localPosition;
        public Vector2 localScale;
    }
}
