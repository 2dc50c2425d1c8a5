/*
 * Shows a coin count as text, with an icon enabled only when the count is above zero, and flashes
 * the text color to signal that there are too few coins.
 */
using System;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Gacha
{
    [System.Serializable]
    public class GUICoinsCount
    {
        [SerializeField]
        private int yoyoLoopCount = 3;
        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Image activeIcon;
        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color emptyAnimationColor;
        [SerializeField]
        private float animationTime;

        public void SetCount(int value, bool active)
        {
            text.text = value.ToString();
            activeIcon.enabled = value > 0;
        }

        public void AnimateInsufficient()
        {
            // Killing the running color tween and resetting the color lets repeated calls restart
            // from the default color instead of stacking tweens.
            text.DOKill();
            text.color = defaultColor;
            // Yoyo loops go to the flash color and back; with the default of 3 loops the text ends
            // on the flash color, so OnComplete puts the default back.
            text.DOColor(emptyAnimationColor, animationTime).SetLoops(yoyoLoopCount, LoopType.Yoyo).
                OnComplete(() => text.color = defaultColor);
        }
    }
}
