/*
 * Shows a special order's customer and description, and keeps the order in Order for subclasses.
 */
using Baking.GameplayFlow;
using TMPro;
using UnityEngine;

namespace Baking.GUI.PhoneUI.CookBay
{
    /// <summary>
    /// Shared part of the special-order details panels: the customer and the order description.
    /// </summary>
    public class SpecialOrdersDetailsElementBase : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI customerNameLabel;

        [SerializeField]
        private TextMeshProUGUI descriptionLabel;

        protected IBakingSpecialOrderRead Order { get; private set; }

        public void SetData(IBakingSpecialOrderRead order)
        {
            // order must not be null: it is stored first and then read to fill the labels.
            Order = order;

            if (customerNameLabel != null)
            {
                customerNameLabel.text = order.CustomerName;
            }

            if (descriptionLabel != null)
            {
                descriptionLabel.text = order.GetDescription();
            }
        }
    }
}
