/*
 * Shows a fixed instruction to pour a given mass of a fluid. The fluid name comes from fluidId
 * used directly as a localization key. Nothing in this class advances Counter, so completion comes
 * from the base class's public counter methods.
 */
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class QIPouring : QuestItem
    {
        [SerializeField, ReadOnly] private string productId;
        [SerializeField, ReadOnly] private string fluidId;
        [SerializeField, ReadOnly] private float fluidMass;

        public void Init(string product, string fluid, float mass)
        {
            productId = product;
            fluidId = fluid;
            fluidMass = mass;
            Init();
        }

        string LocalizedTargetName()
        {
            return Localization.Get(fluidId);
        }

        protected override void ReloadDescription(string lang)
        {
            string product = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            // The mass is formatted by GetProductCountString with its flag set to true and colored
            // orange like the fluid name.
            string amount = PresentationUtils.GetProductCountString(fluidMass, true).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            string complete = Done ? CompleteState() : "";
            // [A] receives the fluid name and [B] the amount in parentheses.
            string quest = Localization.Get("quest_pour").Replace("[A]", product).Replace("[B]", "(" + amount + ")") + complete;
            base.ReloadDescription(quest);
        }
    }
}
