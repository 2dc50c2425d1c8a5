/*
 * Serializable pair of colors for a button's normal and selected looks.
 */
using UnityEngine;

namespace CS.GUI.ScreenUI {
    [System.Serializable]
    public struct ButtonColorSet
    {
        public Color normalColor;
        public Color selectedColor;
    }
}
