/*
 * Shows an ongoing special order on the details screen by filling an embedded ongoing-order row
 * with no info callback, then setting the base detail fields.
 */
using Baking.GUI.PhoneUI.PastryExpress;
using UnityEngine;
using UnityEngine.UI;
using Baking.GameplayFlow;
using TMPro;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrderDetailsOngoingElement : SpecialOrdersDetailsElementBase
    {
        [SerializeField] private SpecialOrderOngoingElement targetElement;

        public void SetData(IBakingSpecialOrderRead order)
        {
            targetElement.SetData(order, null);
            base.SetData(order);
        }
    }
}
