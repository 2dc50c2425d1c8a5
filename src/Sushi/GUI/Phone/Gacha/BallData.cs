/*
 * Data for a gacha ball: its rarity and a tilt value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Serialization;

namespace Sushi.GUI.Phone.Gacha {
    public struct BallData {
        public Rarity rarity;
        public float tilt;
    }
}
