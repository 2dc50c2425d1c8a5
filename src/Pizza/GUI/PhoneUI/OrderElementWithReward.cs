/*
 * Extends the order row with a reward amount that is formatted with spaces, coloured by its sign
 * and hidden in sandbox mode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Order With Reward")]
    public class OrderElementWithReward : OrderElementBase
    {
        [SerializeField]
        private GameObject rewardObject;
        [SerializeField]
        private TextMeshProUGUI rewardValueLabel;
        [SerializeField]
        private GUIStylesheet rewardStyleSheet;

        public override void SetData(PizzaOrder order)
        {
            base.SetData(order);

            // With a null order, only the base runs, and the reward label keeps its previous text
            // and colour.
            if (order != null)
            {
                // In sandbox mode the reward object is hidden and the label is not updated. The
                // early return skips only this method, so derived SetData code still runs after
                // base.SetData.
                if (GameManager.Me.IsSandboxMode && rewardObject.IsNotNull())
                {
                    rewardObject.SetActive(false);
                    return;
                }

                rewardValueLabel.text = PresentationUtils.FormatPriceWithSpaces(order.Reward);
                // Positive rewards use the highlight colour; zero or negative rewards use the
                // error colour.
                rewardValueLabel.color = order.Reward > 0 ? rewardStyleSheet.highlightColor : rewardStyleSheet.errorColor;
            }
        }
    }
}
