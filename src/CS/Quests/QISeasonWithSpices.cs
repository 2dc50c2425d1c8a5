/*
 * Shows a fixed instruction to season with a given mass of a spice. The spice name uses spiceId
 * directly as a localization key. Nothing in this class advances Counter, so completion comes from
 * the base class's public counter methods.
 */
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class QISeasonWithSpices : QuestItem
    {
        [SerializeField, ReadOnly] private string productId;
        [SerializeField, ReadOnly] private string spiceId;
        [SerializeField, ReadOnly] private float spiceMass;

        public void Init(string product, string spice, float mass)
        {
            productId = product;
            spiceId = spice;
            spiceMass = mass;
            Init();
        }

        string LocalizedTargetName()
        {
            return Localization.Get(spiceId);
        }

        protected override void ReloadDescription(string lang)
        {
            string product = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            // The mass is formatted by GetProductCountString with the flags false and true, and
            // colored orange.
            string amount = PresentationUtils.GetProductCountString(spiceMass, false, true).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            string complete = Done ? CompleteState() : "";
            // [A] receives the spice name and [B] the amount in parentheses.
            string quest = Localization.Get("quest_season").Replace("[A]", product).Replace("[B]", "(" + amount + ")") + complete;
            base.ReloadDescription(quest);
        }
    }
}
