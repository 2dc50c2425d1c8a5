/*
 * Tracks how much of one ingredient the pizza sauce machine currently holds and shows it as a
 * quest line. Through the base Awake, RegisterObject finds the machine in the kitchen object
 * container and subscribes to its IngredientsChanged event. Each change reads the machine's amount
 * for the ingredient, rounds it into Counter, and rebuilds the text. Setting Counter marks the
 * quest done once the target grams are reached.
 */
using Pizza;
using LanleTix;

namespace CS.Quests
{
    public class QIIngredientInPizzaSauceMachine : QuestItem
    {
        public int RequiredIngredientID { get; set; }
        PizzaSauceMachine SauceMachine { get; set; }
        string CustomLocalizationKey { get; set; }

        public void Init(int requiredIngredientID, int requiredIngredientGrams, string customLocalizationKey)
        {
            RequiredIngredientID = requiredIngredientID;
            TargetQuantity = requiredIngredientGrams;
            Counter = 0;
            CustomLocalizationKey = customLocalizationKey;
            // Reads the machine's current contents straight away, so an amount already in the
            // machine counts before any further change event. This only has an effect if
            // RegisterObject found the machine.
            HandleOnIngredientsChanged();
            Init();
        }

        protected override void RegisterObject()
        {
            base.RegisterObject();
            SauceMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaSauceMachine>();
            if (SauceMachine != null)
            {
                SauceMachine.IngredientsChanged += HandleOnIngredientsChanged;
            }
        }

        protected override void UnregisterObject()
        {
            base.UnregisterObject();
            if (SauceMachine != null)
            {
                SauceMachine.IngredientsChanged -= HandleOnIngredientsChanged;
            }
        }

        protected override void ReloadDescription(string lang)
        {
            // A custom key replaces the whole text, including the progress bracket.
            if (!string.IsNullOrEmpty(CustomLocalizationKey))
            {
                base.ReloadDescription(Localization.Get(CustomLocalizationKey));
                return;
            }

            // Liquids are shown in ml/l and everything else in g/kg.
            ProductQuantityType type = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(RequiredIngredientID).type == ProductType.Liquid ? ProductQuantityType.MlL : ProductQuantityType.GKg;
            string requiredQuantity = PresentationUtils.ProductQuantityToString(TargetQuantity, type);
            string actualQuantity = PresentationUtils.ProductQuantityToString(Counter, type);

            string ingredient = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            // The bracket disappears once Done. For example, Counter 150 and TargetQuantity 300
            // give "[150 g/300 g]" in whatever format ProductQuantityToString produces.
            string progress = Done ? string.Empty : "[" + actualQuantity + "/" + requiredQuantity + "]";
            string quest = Localization.Get("[A] ").Replace("[A]", ingredient) + progress;
            base.ReloadDescription(quest);
        }

        string LocalizedTargetName()
        {
            return Localization.Get("product_" + RequiredIngredientID);
        }

        void HandleOnIngredientsChanged()
        {
            if (SauceMachine == null)
            {
                return;
            }

            // If the ingredient is not in the machine at all, Counter keeps its previous value.
            if (SauceMachine.CurrentIngredients.TryGetValue(RequiredIngredientID, out float quantity))
            {
                // Rounds to the nearest whole number, so 149.6 becomes 150 before it is compared
                // with the target.
                Counter = UnityEngine.Mathf.RoundToInt(quantity);
                ReloadDescription(Localization.language);
            }
        }
    }
}
