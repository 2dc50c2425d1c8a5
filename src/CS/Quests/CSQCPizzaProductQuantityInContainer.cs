/*
 * Reports one quest per required product, each asking for a quantity of that product inside
 * container containerID, with no completion logic of its own. Apply walks
 * requiredProductsCollection in order and hands each entry to QuestsPanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaProductQuantityInContainer : CSQuestCondition
    {
        /// <summary>
        /// Serialized entry holding a product ID, a whole-number quantity and a localization key
        /// passed through unchanged.
        /// </summary>
        [System.Serializable]
        private class ProductData
        {
            [UnityEngine.SerializeField]
            private int productID;
            [UnityEngine.SerializeField]
            private int productQuantity;
            [UnityEngine.SerializeField]
            private string customLocalizationKey;

            public int ProductID => productID;
            public int ProductQuantity => productQuantity;
            public string CustomLocalizationKey => customLocalizationKey;
        }

        [UnityEngine.SerializeField]
        private int containerID;

        [UnityEngine.SerializeField]
        private List<ProductData> requiredProductsCollection;

        public override void Apply()
        {
            base.Apply();

            foreach (var productData in requiredProductsCollection)
            {
                // Every entry uses the same containerID, and an empty collection reports nothing.
                createdQuests.Add(QuestsPanel.Me.ReportQuestProductQuantityInContainer(TargetStep, containerID, productData.ProductID, productData.ProductQuantity, productData.CustomLocalizationKey));
            }
        }
    }
}
