/*
 * Shows one reaction row: an icon, the group's point count as text, a bar whose length depends on
 * the player totals, and a fill showing the group's share of that row. SetData is the only public
 * entry and drives SetBarLength.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class ReactionScoreLine : MonoBehaviour
    {
        [SerializeField]
        private Image reactionIcon;
        [SerializeField]
        private Text scoreValue;
        [SerializeField]
        private RectTransform scoreBar;
        [SerializeField]
        private Image barFill;

        [SerializeField, ReadOnly]
        private float minBarLength = 60f;

        /// <summary>
        /// Should be the exact size of the scoreBar's parent
        /// </summary>
        [SerializeField, ReadOnly]
        private float maxBarLength = 620f;

        private float barLength;

        public void SetData(Sprite reactionIcon, float groupPoints, float allPoints, float playerPoints)
        {
            this.reactionIcon.sprite = reactionIcon;
            scoreValue.text = groupPoints.ToString();
            SetBarLength(groupPoints, allPoints, playerPoints);
        }

        private void SetBarLength(float groupPoints, float allPoints, float playerPoints)
        {
            // Length is allPoints / playerPoints times maxBarLength, then floored at minBarLength;
            // e.g. allPoints 10 and playerPoints 40 give 0.25 * 620 = 155, while playerPoints 0
            // gives 0, which the floor raises to 60.
            float barLength = playerPoints > 0f ? ((allPoints) / playerPoints) * (maxBarLength) : 0f;
            barLength = Mathf.Max(minBarLength, barLength);
            // Fill is groupPoints / allPoints, or 0 when allPoints is zero so there is no division
            // by zero; e.g. 5 of 10 gives a fill of 0.5.
            float barFillPercent = allPoints > 0f ? groupPoints / allPoints : 0f;

            scoreBar.sizeDelta = new Vector2(barLength, scoreBar.sizeDelta.y);
            barFill.fillAmount = barFillPercent;
        }
    }
}
