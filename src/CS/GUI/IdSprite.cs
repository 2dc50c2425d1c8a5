/*
 * Serializable pair that links an integer id to a Sprite, so it can be stored as a field of Unity
 * objects.
 */
using UnityEngine;

namespace CS.GUI {
    [System.Serializable]
    public struct IdSprite {
        public int Id;
        public Sprite Sprite;
    }
}
