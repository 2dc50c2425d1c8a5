/*
 * Phone app page listing recipes, with a slide-in filter panel and a toggle for locked recipes.
 * ApplyFilters runs when the page shows, when the locked toggle flips and, through the callback
 * given to the filter panel, whenever that panel hides. It keeps recipes matching the selected
 * tags, optionally drops locked ones and sorts by difficulty then localized name. It then pushes
 * the result to the list panel. Selecting a list element opens the details page for that recipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Bakedex
{
	public class RecipesListView : MobileAppView
	{
		[Serializable]
		public class RecipesListPanel : UIContentPanel<RecipesListView, RecipesListElementLocked, CakeRecipe>
		{
			protected override void SetData(RecipesListElementLocked uiElement, CakeRecipe dataElement)
			{
				uiElement.SetData(dataElement);
                // Unsubscribing first keeps reused elements from gaining a second handler each
                // time the list is rebuilt.
                uiElement.OnSelect -= parentBehaviour.ShowRecipeDetails;
                uiElement.OnSelect += parentBehaviour.ShowRecipeDetails;
			}
		}

	    [SerializeField] protected FiltersView filters;
	    [SerializeField] private GameObject filterButtonArrow;
        [SerializeField]
		private RecipesListPanel recipesListPanel;
		[SerializeField] protected RecipeDetailsView recipeDetailsView;
        [SerializeField] private Scrollbar scrollbar;

	    /// <summary>
	    /// Starts true, so locked recipes are listed until the toggle is used.
	    /// </summary>
	    protected bool showLockedRecipes = true;
	    protected bool filtersOn = false;

	    private float scrollSpeed = 5f;

		protected override void InitView()
        {
			base.InitView();
            // Resets the page to a closed filter panel; Hide also runs any callback a previous
            // Show stored.
            filtersOn = false;
            filters.Hide();
        }

        public void ToggleFiltersAction()
	    {
	        if (!filtersOn)
	        {
                
                // Passing ApplyFilters makes the list refresh whenever the filter panel later
                // hides.
                filters.Show(ApplyFilters);
            }
	        else
	        {
	            filters.Hide();
	        }
            // Flipped after the Show or Hide call, so it always matches the panel's state.
            filtersOn = !filtersOn;
	        // Adds 180 degrees on each toggle over the panel's animation time, so the arrow
	        // alternates direction with the panel.
	        filterButtonArrow.transform.DOLocalRotate(new Vector3(180, 0), filters.AnimationTime, RotateMode.LocalAxisAdd);


        }

	    public void ToggleLockedRecipesAction()
	    {
	        showLockedRecipes = !showLockedRecipes;

	        ApplyFilters();
	    }

        protected override void OnShowView()
        {
            base.OnShowView();

            ApplyFilters();
        }

	    protected IEnumerable<CakeRecipe> FilterRecipesWithTags(IEnumerable<CakeRecipe> cakeRecipes)
	    {
            List<CakeRecipe> returnValue = new List<CakeRecipe>();
	        // Taken once so the selected tags are not re-read for every recipe.
	        var currentTags = filters.TagFilters.ToList();
            // With no tag selected, the input is returned unfiltered.
            if (currentTags.Count > 0)
	        {
	            foreach (var cakeRecipe in cakeRecipes)
	            {
	                var cakeTags = Game.Configurations.Baking.HashtagsConfiguration.GetMainHashtagsFromRecipe(cakeRecipe, true);

	                switch (filters.CurrentFilterMode)
	                {
	                    case FiltersView.FilterMode.FindWithAllTags:
	                        // With selected tags {a, b}, a recipe tagged {a, b, c} passes both
	                        // modes, while one tagged {a} passes only FindWithAnyTag.
	                        if (currentTags.All(x => cakeTags.Contains(x)))
	                        {
	                            returnValue.Add(cakeRecipe);
	                        }
	                        break;
	                    case FiltersView.FilterMode.FindWithAnyTag:
	                        if (currentTags.Any(x => cakeTags.Contains(x)))
	                        {
	                            returnValue.Add(cakeRecipe);
	                        }
	                        break;

                }
	            }

                return returnValue;
            }

	        return cakeRecipes;
	    }

		protected void ApplyFilters()
		{
		    var allRecipes = Game.Configurations.Baking.Recipes.AllRecipes;
            IEnumerable<CakeRecipe> retVal = FilterRecipesWithTags(allRecipes);

            // The unlock-state filter is applied only while locked recipes are hidden.
            if (!showLockedRecipes)
		    {
		        retVal = retVal.Filter(true, recipe => Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(ContentUnlockType.Recipe, recipe.ID));
		    }

		    // Sorts by difficulty, then by the localized recipe name, so order within a difficulty
		    // depends on the language.
		    retVal = retVal.OrderBy(x => x.CakeRecipeDifficulty).ThenBy(x => Localization.Get(CakeRecipe.prefix + x.ID));

			recipesListPanel.UpdateView(retVal.ToList());
		}

        /// <summary>
        /// Fills the details page for the chosen recipe before showing it.
        /// </summary>
        protected void ShowRecipeDetails(int id)
	    {
	        recipeDetailsView.SetData(id);
	        recipeDetailsView.Show(true);
	    }

        private void Update()
        {
            // Scrolling is driven only under joystick control, at this page's speed of 5.
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, true);
            }
        }
    }
}
