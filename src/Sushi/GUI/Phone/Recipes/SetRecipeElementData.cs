/*
 * Presents a SushiSet as a recipe list entry. It takes the name and icon from the set, reports
 * zero stars, keys its badge by the set's recipe id under the SetRecipe type and builds its
 * details with RecipeDetailsData.FromSet.
 */
using Sushi.GUI.Phone.RecipeDetails;

namespace Sushi.GUI.Phone.Recipes
{
    public class SetRecipeElementData : RecipeListPanelElementData
    {
        private readonly SushiSet set;

        public override string RecipeName => set.LocalizationId;

        public override int Stars => 0;

        public override UnityEngine.Sprite Icon => set.SmallIcon;

        public override RecipeDetailsData CreateRecipeDetailsData()
        {
            return RecipeDetailsData.FromSet(set);
        }

        protected override int BadgeId => set.RecipeId;

        protected override BadgeType BadgeType => BadgeType.SetRecipe;

        public SetRecipeElementData(SushiSet set)
        {
            this.set = set;
        }
    }
}
