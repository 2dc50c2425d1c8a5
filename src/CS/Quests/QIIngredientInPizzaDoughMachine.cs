/*
 * Tracks how much of one ingredient has gone into the pizza dough machine's mixer and shows it as
 * progress toward a target in grams or millilitres. RegisterObject finds the mixer through the
 * kitchen services and listens for ingredients being added. Each time one is added, the totals are
 * rebuilt from the mixer's invested parts plus its current contents, and the counter is refreshed.
 * Amounts that fall short of the target by no more than the error margin are raised to the target.
 */
using System.Collections.Generic;
using System.Linq;
using Pizza;
using LanleTix;

namespace CS.Quests
{
    public class QIIngredientInPizzaDoughMachine : QuestItem
    {
        public int RequiredIngredientID { get; set; }
        private PizzaDoughMachineMixerContainer DoughMachineContainer { get; set; }
        private float AcceptableErrorMargin { get; set; }
        private string CustomLocalizationKey { get; set; }

        public void Init(int requiredIngredientID, int requiredIngredientGrams, float acceptableErrorMargin, string customLocalizationKey)
        {
            RequiredIngredientID = requiredIngredientID;
            TargetQuantity = requiredIngredientGrams;
            AcceptableErrorMargin = acceptableErrorMargin;
            Counter = 0;
            CustomLocalizationKey = customLocalizationKey;
            // This first refresh runs before the base Init, and if the mixer has not been found
            // yet it returns without changing the counter.
            HandleOnIngredientAdded();
            Init();
        }

        protected override void RegisterObject()
        {
            base.RegisterObject();
            // The null-conditional lookups leave the mixer null when the services or the object
            // container are missing; then no listener is added and refreshes do nothing.
            DoughMachineContainer = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachineMixerContainer>();

            if (DoughMachineContainer != null)
            {
                DoughMachineContainer.OnIngredientAdded += HandleOnIngredientAdded;
            }
        }

        protected override void UnregisterObject()
        {
            base.UnregisterObject();

            if (DoughMachineContainer != null)
            {
                DoughMachineContainer.OnIngredientAdded -= HandleOnIngredientAdded;
            }
        }

        protected override void ReloadDescription(string lang)
        {
            if (!string.IsNullOrEmpty(CustomLocalizationKey))
            {
                base.ReloadDescription(Localization.Get(CustomLocalizationKey));
                return;
            }

            // Liquids are shown in ml/L and everything else in g/kg.
            var productType = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(RequiredIngredientID).type == ProductType.Liquid ? ProductQuantityType.MlL : ProductQuantityType.GKg;
            string targetNumString = PresentationUtils.ProductQuantityToString(TargetQuantity, productType, 0);
            string actualNumString = PresentationUtils.ProductQuantityToString(Counter, productType, 0);
            string localizedTargetName = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            string completeState = Done ? string.Empty : "[" + actualNumString + "/" + targetNumString + "]";
            string result = Localization.Get("[A] ").Replace("[A]", localizedTargetName) + completeState;
            base.ReloadDescription(result);
        }

        private string LocalizedTargetName()
        {
            return Localization.Get("product_" + RequiredIngredientID);
        }

        private void HandleOnIngredientAdded()
        {
            if (DoughMachineContainer == null)
            {
                return;
            }

            var ingredients = GetDoughMachineExactIngredients();

            // The counter only changes when the ingredient is present; otherwise it keeps its last
            // value.
            if (ingredients.TryGetValue(RequiredIngredientID, out var quantity))
            {
                // With a target of 500 and a margin of 0.1 the bar is 450: 460 becomes 500, 440
                // stays 440, and anything above 500 is capped at 500.
                if (quantity >= TargetQuantity * (1 - AcceptableErrorMargin))
                {
                    quantity = TargetQuantity;
                }

                Counter = UnityEngine.Mathf.RoundToInt(quantity);
                ReloadDescription(Localization.language);
            }
        }

        private Dictionary<int, float> GetDoughMachineExactIngredients()
        {
            var containerIngredients = ContainerHelpers.TransformContentsToIngredientsQuantitiesCollection(DoughMachineContainer);
            var investedIngredients = DoughMachineContainer.virtualProductPartStats
                .Select(x => (x.productID, x.quantity)).ToList()
                .ToDictionary(x => x.productID, x => x.quantity);

            foreach (var element in containerIngredients)
            {
                if (investedIngredients.ContainsKey(element.Key))
                {
                    // When an ingredient appears both in the stats and in the contents, its
                    // quantities are added together.
                    investedIngredients[element.Key] += element.Value;
                }
                else
                {
                    investedIngredients.Add(element.Key, element.Value);
                }
            }

            return investedIngredients;
        }
    }
}
