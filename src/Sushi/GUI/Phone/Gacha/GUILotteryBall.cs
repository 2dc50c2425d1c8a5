/*
 * List item view for one lottery ball: its image takes the color mapped to the ball's rarity and
 * is rotated around Z by the ball's tilt in degrees.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DSV.Defaults;

namespace Sushi.GUI.Phone.Gacha
{
    public class GUILotteryBall : DSVItem<BallData>
    {
        [SerializeField]
        private Image ballImage;

        private Dictionary<Rarity, Color> colorsDict;

        public Color Color => ballImage.color;
        public Quaternion ImageRotation => ballImage.transform.localRotation;

        /// <summary>
        /// Must run before ApplyValues, whose lookup needs a color for every rarity it meets; a
        /// missing key throws KeyNotFoundException.
        /// </summary>
        public void Init(Dictionary<Rarity, Color> colorsDict)
        {
            this.colorsDict = colorsDict;
        }

        public void SetVisible(bool value)
        {
            ballImage.enabled = value;
        }

        protected override void ApplyValues(int index, BallData data)
        {
            ballImage.color = colorsDict[data.rarity];
            ballImage.transform.localRotation = Quaternion.Euler(0f, 0f, data.tilt);
        }
    }
}
