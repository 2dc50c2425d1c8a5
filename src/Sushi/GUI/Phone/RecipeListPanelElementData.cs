/*
 * Base for one entry in a recipe list: subclasses supply the name, stars, icon and badge key.
 * OnClick opens RecipeDetailsView with freshly created details data and no custom back action.
 * IsNew and ClearNew read and clear the matching notification badge.
 */
namespace Sushi.GUI.Phone
{
    using Sushi.GUI.Phone.RecipeDetails;
    using UnityEngine;

    public abstract class RecipeListPanelElementData
    {
        public abstract string RecipeName { get; }
        public abstract int Stars { get; }
        public abstract Sprite Icon { get; }
        protected abstract int BadgeId { get; }
        protected abstract BadgeType BadgeType { get; }
        public bool HasStars => Stars > 0;
        public bool IsNew => Game.CurrentSushiGameService.Notifications.HasBadge(BadgeType, BadgeId);
        
        public abstract RecipeDetailsData CreateRecipeDetailsData();

        public void OnClick()
        {
            ShowRecipeDetails();
        }

        public void ClearNew()
        {
            Game.CurrentSushiGameService.Notifications.ClearBadge(BadgeType, BadgeId);
        }

        private void ShowRecipeDetails()
        {
            RecipeDetailsView.Show(CreateRecipeDetailsData());
        }
    }
}
