/*
 * Shows one cash figure and colours a chosen set of images and texts green-like or red-like by its
 * sign.
 */
namespace Pizza.GUI.DaySummary
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class PizzaDaySummaryCashSummary : MonoBehaviour
    {
        [UnityEngine.SerializeField] private Color positiveSummaryColor = Color.green;
        [UnityEngine.SerializeField] private Color negativeSummaryColor = Color.red;
        [UnityEngine.SerializeField] private System.Collections.Generic.List<Image> imagesToChangeColor = new System.Collections.Generic.List<Image>();
        [UnityEngine.SerializeField] private System.Collections.Generic.List<TextMeshProUGUI> textsToChangeColor = new System.Collections.Generic.List<TextMeshProUGUI>();
        
        [SerializeField] private TextMeshProUGUI summaryText;

        public void SetData(int cash)
        {
            // Zero counts as positive, so a day that breaks even uses the positive colour.
            bool isPositive = cash >= 0;

            imagesToChangeColor.ForEach(image => image.color = isPositive ? positiveSummaryColor : negativeSummaryColor);
            textsToChangeColor.ForEach(text => text.color = isPositive ? positiveSummaryColor : negativeSummaryColor);

            summaryText.text = cash.ToString();
        }
    }
}
