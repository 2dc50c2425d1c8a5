/*
 * Shows a pending special order on the details screen by filling an embedded pending-order row
 * with reject and accept callbacks and no info callback, then calling the inherited one-argument
 * SetData.
 */
using System;
using Baking.GUI.PhoneUI.PastryExpress;
using UnityEngine;
using UnityEngine.UI;
using Baking.GameplayFlow;
using TMPro;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrderDetailsPendingElement : SpecialOrdersDetailsElementBase
    {
        [SerializeField] private SpecialOrderPendingElement targetElement;
        public void SetData(IBakingSpecialOrderRead order, Action onRejectAction, Action onAcceptAction)
        {
            targetElement.SetData(order, null, onRejectAction, onAcceptAction);

            SetData(order);
        }

    }
}
