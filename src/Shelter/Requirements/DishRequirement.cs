/*
 * Checks whether a served dish satisfies a faction quest's dish requirement and builds the
 * localized text describing it. Each criterion is optional and is marked absent by a sentinel: a
 * null recipe or product, faction id -1, zero stars or zero radiation. Absent criteria always
 * pass. DoesDishMeetRequirement ANDs all six checks, and BuildDescription appends one labeled
 * segment per present criterion using the same presence tests. Starting the quest unlocks the
 * required product when it is a configured quest product.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using LanleTix;

namespace Shelter.Requirements
{
    /// <summary>
    ///     Represents a requirement for dishes in a faction quest
    /// </summary>
    public class DishRequirement : FactionQuestRequirement
    {
        public DishRequirement(FactionQuest owner, Recipe acceptedRecipe, int factionSourceId, ProductGroup requiredProduct, int dishQualityRequirement 
            , int radiationRequirement, int requiredCount, bool differentRecipes) : base(owner)
        {
            AcceptedRecipe = acceptedRecipe;
            RecipeSourceFactionId = factionSourceId;
            RequiredProduct = requiredProduct;
            DishQualityRequirement = dishQualityRequirement;
            RadiationRequirement = radiationRequirement;
            // The target count of matching dishes is stored as RequiredProgress.
            RequiredProgress = requiredCount;
            DifferentRecipes = differentRecipes;
        }

        public Recipe AcceptedRecipe { get; }

        public int RecipeSourceFactionId { get; }

        public ProductGroup RequiredProduct { get; }

        public int DishQualityRequirement { get; }

        public int RadiationRequirement { get; }

        public bool DifferentRecipes { get; }

        public override string LocalizedDescription => BuildDescription();
        public override bool IsDishRequirement => true;

        public override bool DoesDishMeetRequirement(Container dishContainer, ShelterCheckoutDishScore dishScore)
        {
            // The && chain stops at the first failing check, so the different-recipes checkout
            // scan runs first and later lookups are skipped when it fails.
            return DoesDishMeetDifferentRecipesCriteria(dishScore)
                   && DoesDishMeetRecipeCriteria(dishScore)
                   && DoesDishMeetStarsCriteria(dishScore)
                   && DoesDishMeetRadiationCriteria(dishScore)
                   && DoesDishMeetProductCriteria(dishScore)
                   && DoesDishMeetRecipeSourceCriteria(dishScore);
        }

        public bool IsRecipeCriteriaPresent() => AcceptedRecipe != null;

        /// <summary>
        /// The recipe origin check applies only when no specific recipe is set; with a fixed
        /// recipe, the faction id is ignored even if it is not -1.
        /// </summary>
        public bool IsRecipeSourceCriteriaPresent() => AcceptedRecipe == null && RecipeSourceFactionId != -1;

        /// <summary>
        /// Different recipes is enforced only together with a recipe origin, so the flag has no
        /// effect when a specific recipe is set or the faction id is -1.
        /// </summary>
        public bool IsDifferentRecipeCriteriaPresent() => IsRecipeSourceCriteriaPresent() && DifferentRecipes;

        public bool IsStarsCriteriaPresent() => DishQualityRequirement > 0;

        /// <summary>
        /// Zero means no radiation criterion; any other value must be matched exactly, for example
        /// 2 accepts only dishes with radiation 2.
        /// </summary>
        public bool IsRadiationCriteriaPresent() => RadiationRequirement != 0;

        public bool IsProductCriteriaPresent() => RequiredProduct != null;

        public bool DoesDishMeetRecipeCriteria(ShelterCheckoutDishScore dishScore)
        {
            return !IsRecipeCriteriaPresent() || AcceptedRecipe == dishScore.Recipe;
        }

        public bool DoesDishMeetRecipeSourceCriteria(ShelterCheckoutDishScore dishScore)
        {
            return !IsRecipeSourceCriteriaPresent() || 
                   Game.CurrentShelterGameService.FactionsService.GetRecipeFactionSourceId(dishScore.Recipe) ==
                   RecipeSourceFactionId;
        }

        public bool DoesDishMeetDifferentRecipesCriteria(ShelterCheckoutDishScore dishScore)
        {
            if (!IsDifferentRecipeCriteriaPresent())
            {
                return true;
            }
            
            // Looks for another slotted dish scored against this same requirement object with the
            // same recipe. Example: two plates of one recipe assigned here each fail, since each
            // sees the other; a different recipe on the second plate passes.
            for (int index = 0; index < Game.CurrentShelterGameService.CheckoutService.CheckoutPoints.Count; ++index)
            {
                var checkoutPoint = Game.CurrentShelterGameService.CheckoutService.CheckoutPoints[index];
                
                //We check that for the other plates spawned this requirement is also used and that it's not the same of the one that is being analyzed now.
                //and that the recipe is the same
                
                if (checkoutPoint.CurrentlySlottedDish != null && 
                    checkoutPoint.CurrentlySlottedDish.CheckoutChoices.QuestRequirement == this
                    && checkoutPoint.CurrentlySlottedDish.Score != dishScore
                    && checkoutPoint.CurrentlySlottedDish.Score.Recipe == dishScore.Recipe)
                {
                    // Reference inequality of Score excludes the dish being checked, which may
                    // itself sit in one of these checkout points.
                    return false;
                }
            }

            return true;
        }

        public bool DoesDishMeetStarsCriteria(ShelterCheckoutDishScore dishScore)
        {
            if (!IsStarsCriteriaPresent())
            {
                return true;
            }
            
            // The checkout service adjusts the stars for this requirement before the comparison; a
            // requirement of 3 passes with 3 or more adjusted stars.
            var adjustedStars =
                Game.CurrentShelterGameService.CheckoutService.GetAdjustedDishStars(dishScore, this);
            return adjustedStars >= DishQualityRequirement;
        }

        public bool DoesDishMeetRadiationCriteria(ShelterCheckoutDishScore dishScore)
        {
            return !IsRadiationCriteriaPresent() || dishScore.Radiation == RadiationRequirement;
        }

        public bool DoesDishMeetProductCriteria(ShelterCheckoutDishScore dishScore)
        {
            // The dish passes if its used products include the required product's id.
            return !IsProductCriteriaPresent() || dishScore.UsedProducts.Contains(RequiredProduct.id);
        }

        private string BuildDescription()
        {
            var builder = new StringBuilder();

            // Segments follow a fixed order (recipe, origin, product, stars, radiation, different
            // recipes), each written as label, colon, orange value and period.
            builder.Append(Localization.Get("shelter_checklist_dish"));
            builder.Append(" ");
            if (IsRecipeCriteriaPresent())
            {
                builder.Append(Localization.Get("shelter_requirementLabel_recipe"));
                builder.Append(": ");
                builder.Append(Localization.Get(AcceptedRecipe).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                builder.Append(". ");
            }
            
            if (IsRecipeSourceCriteriaPresent())
            {
                builder.Append(Localization.Get("shelter_requirementLabel_recipeOrigin"));
                builder.Append(": ");
                // If the faction lookup yields null, the null-conditional passes null,
                // StringBuilder.Append adds nothing, and the label and colon appear with no value.
                builder.Append(Game.CurrentShelterGameService.FactionsService.GetFaction(RecipeSourceFactionId)?.GetLocalizedName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                builder.Append(". "); 
            }

            if (IsProductCriteriaPresent())
            {
                builder.Append(Localization.Get("shelter_requirementLabel_product"));
                builder.Append(": ");
                builder.Append(Localization.Get(RequiredProduct).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                builder.Append(". ");
            }
            
            if (IsStarsCriteriaPresent())
            {
                builder.Append(Localization.Get("shelter_requirementLabel_stars"));
                builder.Append(": ");
                builder.Append(DishQualityRequirement.ToString().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                builder.Append(". ");
            }
            
            if (IsRadiationCriteriaPresent())
            {
                builder.Append(Localization.Get("radiation"));
                builder.Append(": ");
                builder.Append(RadiationRequirement.ToString().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                builder.Append(". ");
            }

            if (IsDifferentRecipeCriteriaPresent())
            {
                // This segment is only an orange label with a period and no trailing space, and it
                // closes the text.
                builder.Append(Localization.Get("shelter_requirementLabel_differentRecipes").FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                builder.Append(".");
            }

            return builder.ToString();
        }

        public override void OnQuestBegin()
        {
            if (RequiredProduct != null)
            {
                // Only ids in the configured quest product list are unlocked; any other required
                // product is left as it is.
                if (Game.Configurations.Shelter.Products.QuestProducts.Contains(RequiredProduct.id))
                {
                    TemporalSingleton<ProductsManager>.Me.UnlockProduct(RequiredProduct.id, false);
                }
            }
        }

        /// <summary>
        /// The product unlocked in OnQuestBegin is not relocked here.
        /// </summary>
        public override void OnQuestEnd() { }

        protected override void OnActiveQuestLoad() { }
    }
}
