/*
 * Shows the recipe a prestige level unlocks, with its name, icon and the ingredients it uses, read
 * from the recipes manager of the pizza service. Nothing is chosen on this panel, so
 * RewardsSelected is always true and the window can move on at once. While its scrollbar is
 * active, Update hands it to FakeCanvasPointer for vertical scrolling.
 */
using System;
using System.Linq;
using Configuration;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI
{
    public class RecipeRewardPanel : MonoBehaviour, IRewardSelectionPanel
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI recipeName;

        [SerializeField]
        private Image recipeIcon;

        [SerializeField]
        private Scrollbar scrollBar;

        [SerializeField]
        private IngredientsList ingredientsList;

        [Serializable]
        private class IngredientsList : UIContentPanel<RecipeRewardPanel, RewardSelectionRecipeIngredient, int>
        {
            protected override void SetData(RewardSelectionRecipeIngredient uiElement, int dataElement)
            {
                uiElement.Init(dataElement);
            }
        }

        public static event Action Showed;

        public bool RewardsSelected => true;

        public void SetData(PrestigeLevelInfo levelInfo)
        {
            // Without the service or its recipes manager, the list keeps its earlier rows, but
            // Showed still fires.
            if(Game.Services.TryGetService(out PizzaService service) && service.RecipesManager != null)
            {
                PizzaRecipeBase recipe = service.RecipesManager.GetRecipe(levelInfo.RecipeTypeToUnlock, levelInfo.RecipeIdToUnlock);
                if(recipe != null)
                {
                    recipeName.text = recipe.RecipeName;
                    recipeIcon.sprite = recipe.RecipeIcon;
                    // The ingredient ids are the keys of what GetIngredients returns, turned into
                    // a list for UpdateView.
                    ingredientsList.UpdateView(recipe.GetIngredients().Keys.ToList());
                }
                else
                {
                    // An unknown recipe empties the list; the name and icon keep whatever they
                    // showed before.
                    ingredientsList.UpdateView(new System.Collections.Generic.List<int>());
                }
            }
            Showed?.Invoke();
        }

        private void Update()
        {
            // Checks the scrollbar each frame, so scrolling only runs while it is both active and
            // enabled.
            if (scrollBar.isActiveAndEnabled)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollBar, 10f, true, true);
            }
        }
    }
}
