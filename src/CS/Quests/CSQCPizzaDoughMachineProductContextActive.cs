/*
 * Accepts a context only when the source carries a Product whose ID is listed in
 * acceptedProductIDs and the destination carries a PizzaDoughMachineMixerContainer.
 */
using System;
using System.Collections.Generic;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDoughMachineProductContextActive : CSQCContextActiveBase
    {
        [UnityEngine.SerializeField]
        private List<int> acceptedProductIDs;

        protected override bool IsContextCorrect(ContextObjectData source, ContextObjectData destination)
        {
            // A null source or destination leaves the component null, which makes the result
            // false.
            Product product = source?.GetComponent<Product>();
            PizzaDoughMachineMixerContainer doughMachineContainer = destination?.GetComponent<PizzaDoughMachineMixerContainer>();

            if (product != null && acceptedProductIDs.Contains(product.ID) && doughMachineContainer != null)
            {
                return true;
            }

            return false;
        }
    }
}
