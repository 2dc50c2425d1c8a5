/*
 * Completes the step when a pizza on any decoration spot carries at least the preferred portion
 * weight of each required product. Apply turns requiredProductsID into a table of grams per
 * product, taken from the pizza configuration for pizzaSize. When createQuest is set, Apply also
 * reports one ingredient quest item per product. Check then rebuilds the pizza's product totals
 * and pushes the current grams into each quest item before comparing. RequiredProductsQuantity,
 * CurrentPizzaProducts and CreatedQuestItems are shared between these steps.
 */
using Pizza.Decoration;
using Pizza;
using System.Collections.Generic;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCDecorationPizzaHasProducts : CSQuestCondition
    {
        [SerializeField]
        private List<int> requiredProductsID;

        [SerializeField]
        private PizzaSize pizzaSize = PizzaSize.Small;

        [SerializeField]
        private bool insertGramsInLocalizationKey;

        [SerializeField]
        private bool createQuest;

        /// <summary>
        /// When createQuest is set, this array is indexed in step with requiredProductsID, so it
        /// needs at least as many entries as there are product ids.
        /// </summary>
        [SerializeField]
        private string[] textLocalizationKeys;

        [SerializeField]
        private bool insertWeightsToLocalizationKeys;

        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        private Dictionary<int, int> RequiredProductsQuantity { get; set; } = new Dictionary<int, int>();

        private Dictionary<int, int> CurrentPizzaProducts { get; set; } = new Dictionary<int, int>();

        private Dictionary<int, QIIngredientOnPizza> CreatedQuestItems { get; set; } = new Dictionary<int, QIIngredientOnPizza>();

        public override void Apply()
        {
            base.Apply();

            foreach (int productID in requiredProductsID)
            {
                // The int cast truncates the configured portion weight to whole grams; for
                // example, 79.9 becomes 79.
                int requiredAmount = (int)Game.Configurations.Pizza.Products.GetPreferredPortionWeight(productID, pizzaSize);
                ContainerHelpers.SafeAdd(RequiredProductsQuantity, productID, requiredAmount);
            }

            DecorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();

            if (createQuest)
            {
                for (int index = 0; index < requiredProductsID.Count; ++index)
                {
                    int productID = requiredProductsID[index];
                    int requiredAmount = RequiredProductsQuantity[productID];

                    QIIngredientOnPizza quest = QuestsPanel.Me.ReportQuestIngredientOnPizza(TargetStep, productID, requiredAmount, insertGramsInLocalizationKey, textLocalizationKeys[index]);
                    createdQuests.Add(quest);
                    // Dictionary.Add throws on a repeated key, so each product id may appear only
                    // once in requiredProductsID when quests are created.
                    CreatedQuestItems.Add(productID, quest);
                }
            }
        }

        public override bool Check()
        {
            if (DecorationFlowManager != null)
            {
                foreach (PizzaDecorationSpot spot in DecorationFlowManager.DecorationSpots)
                {
                    // Each pizza checked overwrites the quest item values, so when none passes,
                    // the values reflect the last pizza scanned.
                    if (spot.CurrentPizza != null && PizzaHasRequiredNumberOfProducts(spot.CurrentPizza))
                    {
                        FinishQuests();
                        return true;
                    }
                }
            }

            return base.Check();
        }

        private bool PizzaHasRequiredNumberOfProducts(PizzaBase pizzaBase)
        {
            bool result = true;

            CollectPizzaProducts(pizzaBase);

            // The loop does not stop at the first shortfall, so every quest item is updated.
            // Example: if 100 g of a product is required and the pizza has 80 g, the item shows 80
            // and the result is false. A product absent from the pizza shows 0.
            foreach (var product in RequiredProductsQuantity)
            {
                CreatedQuestItems.TryGetValue(product.Key, out QIIngredientOnPizza questItem);

                if (CurrentPizzaProducts.TryGetValue(product.Key, out int productQuantity))
                {
                    questItem?.SetQuestValue(productQuantity);

                    if (productQuantity < product.Value)
                    {
                        result = false;
                    }
                }
                else
                {
                    questItem?.SetQuestValue(0);
                    result = false;
                }
            }

            return result;
        }

        private void CollectPizzaProducts(PizzaBase pizzaBase)
        {
            // The table is cleared first so totals from a previously checked pizza do not carry
            // into this one.
            CurrentPizzaProducts.Clear();

            foreach (IPizzaDecorationProduct product in pizzaBase.PizzaIngredientsComponent.AttachedProducts)
            {
                ContainerHelpers.SafeAdd(CurrentPizzaProducts, product.ProductID, (int)product.GramsQuantity);
            }
        }
    }
}
