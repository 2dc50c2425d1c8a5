/*
 * Fills an order row from archived order data, showing the reward plus a five-entry star score.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Order With Score")]
    public class OrderElementWithScore : OrderElementWithReward
    {
        [SerializeField]
        private PizzaScoreUI scorePanel;

        public void SetData(ArchivedOrderSummaryView.ArchivedOrderData orderData)
        {
            base.SetData(orderData.Order);

            // The order is fixed: dough, sauce, first cheese result, cutting, first
            // other-ingredient result. Both lists need at least one entry, or indexing throws.
            int[] results = new[]
            {
                orderData.DoughResults.Stars,
                orderData.SauceResults.Stars,
                orderData.CheeseResults[0].Stars,
                orderData.CuttingResults.Stars,
                orderData.OtherIngredientsResults[0].Stars
            };

            scorePanel.SetData(results);
        }
    }
}
