/*
 * Describes a required amount of one ingredient on a pizza. Nothing in this class changes Counter,
 * so progress and completion come only through the base class's counter methods.
 */
namespace CS.Quests
{
    public class QIIngredientOnPizza : QuestItem
    {
        public int RequiredIngredientID { get; set; }
        string LocalizationKey { get; set; }
        bool InsertWeights { get; set; }

        public void Init(int requiredIngredientID, int requiredIngredientGrams, bool insertWeights, string localizationKey)
        {
            RequiredIngredientID = requiredIngredientID;
            TargetQuantity = requiredIngredientGrams;
            InsertWeights = insertWeights;
            LocalizationKey = localizationKey;
            Counter = 0;
            Init();
        }

        protected override void ReloadDescription(string lang)
        {
            // Chooses ml/l for liquids and g/kg for other products.
            ProductQuantityType type = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(RequiredIngredientID).type == ProductType.Liquid ? ProductQuantityType.MlL : ProductQuantityType.GKg;
            string quantity = PresentationUtils.ProductQuantityToString(TargetQuantity, type);
            string ingridientInPizza = PresentationUtils.ProductQuantityToString(Counter, type);

            if (InsertWeights)
            {
                // The localized string receives the target amount as {0} and the current amount as
                // {1}. For example, 200 and 50 grams fill "{1}/{0}" as "50 g/200 g".
                string translation = string.Format(Localization.Get(LocalizationKey), quantity, ingridientInPizza);
                base.ReloadDescription(translation);
            }
            else
            {
                // Without weights, the key's text is shown as it is, with no progress.
                base.ReloadDescription(Localization.Get(LocalizationKey));
            }
        }
    }
}
