/*
 * Shows an instruction to put a mass of a product into a container. Init keeps the numeric product
 * ID for the lookup of its product group. It turns both IDs into localization keys, so Init(3, 12,
 * 0.5f) stores "container_3" and "product_12". Nothing here advances Counter.
 */
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class QIProductInContainer : QuestItem
    {
        [SerializeField, ReadOnly] private string productId;
        [SerializeField, ReadOnly] private string containerId;
        int pId = 0;
        int cId= 0;
        [SerializeField, ReadOnly] private float productMass;

        public void Init(int containerId, int productId, float productMass)
        {
            pId = productId;
            cId = containerId;
            this.containerId = "container_" + containerId;
            this.productId = "product_" + productId;
            this.productMass = productMass;
            Init();
        }

        protected override void ReloadDescription(string lang)
        {
            string product = Localization.Get(productId).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            string container = Localization.Get(containerId).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            // The amount is formatted with the product's group, so how it is presented depends on
            // that group rather than on a fixed unit.
            string amount = PresentationUtils.GetProductCountString(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(pId), productMass);
            string complete = Done ? CompleteState() : "";
            // [A] is the product, [B] the amount in parentheses and [C] the container.
            string quest = Localization.Get("quest_add_product_to_container").Replace("[A]", product).Replace("[B]", "(" + amount + ")").Replace("[C]", container) + complete;
            base.ReloadDescription(quest);

        }
    }
}
