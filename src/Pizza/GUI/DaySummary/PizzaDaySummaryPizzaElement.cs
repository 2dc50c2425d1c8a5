/*
 * Fills one row of the day summary list with its number, localized pizza name, reward and
 * per-stage score icons.
 */
namespace Pizza.GUI.DaySummary
{
    using TMPro;
    using UnityEngine;

    public class PizzaDaySummaryPizzaElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI counterTxt;
        [SerializeField] private AutoLocalizedTextMeshProUGUI pizzaNameTxt;
        [SerializeField] private TextMeshProUGUI pizzaCashEarnedText;
        
        [UnityEngine.SerializeField] private PizzaDaySummaryPizzaScoreDetails scoreDetails;

        public int IndexCounter;

        public void SetData(int index, OrderSummaryData scoreData)
        {
            // Index 3 is shown as "3."; the caller numbers rows from 1.
            counterTxt.text = index + ".";
            IndexCounter = index;
            pizzaNameTxt.text = PizzaOrder.GetLocID(scoreData.PizzaOrder.OrderId);
            pizzaCashEarnedText.text = scoreData.PizzaOrder.Reward.ToString();
            scoreDetails.UpdateScores(scoreData);
        }
    }
}
