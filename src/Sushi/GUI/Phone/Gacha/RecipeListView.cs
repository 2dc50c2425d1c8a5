/*
 * Lists upgradable recipes in a scroll view ordered by rarity and opens recipe details for
 * unlocked ones. UpdateData brings the rows in line with the recipe configuration and the player's
 * upgrade levels and reports whether anything changed, so showing the view refreshes the scroll
 * view only when needed. addedRecipes keeps each recipe to a single row. Update drives the list
 * from the gamepad and otherwise clears the event system selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.GUI.PhoneUI;
using DSV;
using DSV.Defaults;
using Sushi.GUI.Phone.RecipeDetails;
using UnityEngine;
using UnityEngine.EventSystems;
using CS.GUI;
using LanleTix;

namespace Sushi.GUI.Phone.Gacha 
{
    [AddComponentMenu("GachaAppRecipeListView")]
    public class RecipeListView : MobileAppView, IGachaAppView 
    {
        [Header("Recipes List View")]
        [SerializeField] private DynamicScrollView recipesScrollView;
        [SerializeField] private DSVDefaultItemFactory recipesFactory;
        [SerializeField] private List<RarityColors> colors;

        private readonly DSVDefaultDataSource<RecipeListItemData> dataSource = new DSVDefaultDataSource<RecipeListItemData>();
        private readonly HashSet<SushiRecipe> addedRecipes = new HashSet<SushiRecipe>();

        protected override bool ShouldDisplayVirtualCursor => false;

        public bool ShouldDisplayBottomBar => true;

        protected override void InitView() 
        {
            base.InitView();

            // Subscribing before Init lets any item the factory creates during Init receive the
            // click callback, and filling the data first lets Init see the rows.
            recipesFactory.ItemCreated += OnItemCreated;
            UpdateData();

            recipesScrollView.Init(dataSource, recipesFactory);
        }

        protected override void OnShowView()
        {
            base.OnShowView();

            if(UpdateData())
            {
                recipesScrollView.Refresh();
            }
        }

        private void Update()
        {
            if (!Active)
            {
                return;
            }

            if (Game.Input.JoystickControl)
            {
                ShowHintsForGamepad(false, false, false, String.Empty);

                var scrollViewItem = GUIJoystickScrollViewUpdater.UpdateSelected(recipesScrollView);

                // Accept acts only on a selected item that belongs to this list, has a
                // GUIRecipeListItem and is unlocked.
                if (scrollViewItem == null || 
                    !recipesScrollView.Contains(scrollViewItem) ||
                    !scrollViewItem.TryGetComponent(out GUIRecipeListItem recipeListItem) ||
                    !recipeListItem.Data.IsUnlocked)
                {
                    return;
                }
                
                var selectEntry = Game.Input.UIAccept.GetButtonDown(true, "DLC_Sushi_Gacha_Input_ShowDetails");
                if (selectEntry)
                {
                    recipeListItem.OnButtonClicked();
                }
            }
            else if (EventSystem.current.currentSelectedGameObject != null)
            {
                // Without gamepad control, any selected object is cleared every frame.
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        private bool UpdateData()
        {
            var recipes = Game.Configurations.Sushi.Recipes.SushiRecipes;
            var recipesManager = Game.CurrentSushiGameService.Recipes;
            var data = dataSource.List;
            var changed = false;

            // Update existing recipe items
            for (int i = 0; i < data.Count; i++)
            {
                var recipeData = data[i];

                // Rows at level 5 are not looked up again and keep their stored level.
                if (recipeData.RecipeLevel == 5)
                {
                    continue;
                }

                var recipeUpgradeLevel = recipesManager.GetRecipeUpgradeLevel(recipeData.Recipe.RecipeId);

                if (recipeData.RecipeLevel != recipeUpgradeLevel)
                {
                    // Rows are structs with read-only members, so a changed level means replacing
                    // the row; its position stays, and since rarity does not change, the order
                    // holds.
                    data[i] = new RecipeListItemData(recipeData.Recipe, recipeUpgradeLevel, recipeData.Colors);
                    changed = true;
                }
            }

            // Add new recipe items
            for (int i = 0; i < recipes.Count; i++)
            {
                var recipe = recipes[i];

                // addedRecipes, not the row list, decides whether a recipe already has a row.
                if (!recipe.IsUpgradable || addedRecipes.Contains(recipe))
                {
                    continue;
                }

                var recipeUpgradeLevel = recipesManager.GetRecipeUpgradeLevel(recipe.RecipeId);

                // Add recipe if already unlocked (at least level 1) or if its products are unlocked.
                if (recipeUpgradeLevel <= 0 && !recipesManager.AreRecipeProductsUnlocked(recipe))
                {
                    continue;
                }

                // Recipes that pass only through unlocked products enter with a level of 0 or
                // below, so they appear locked.
                var addedData = new RecipeListItemData(recipe, recipeUpgradeLevel, GetColors(recipe.RecipeRarity));
                
                // Inserting sorted
                data.SortedInsert(addedData, Comparison);
                addedRecipes.Add(recipe);
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Orders rows by the Rarity enum values only.
        /// </summary>
        private static int Comparison(RecipeListItemData x, RecipeListItemData y)
        {
            return x.Rarity.CompareTo(y.Rarity);
        }

        private void OnItemCreated(DSVItem obj)
        {
            if (obj is GUIRecipeListItem item)
            {
                item.Init(OnRecipeItemClicked);
            }
        }

        private RecipeColorBlock GetColors(Rarity rarity)
        {
            // Returns null when no entry has this rarity, and the row then keeps whatever colors
            // its item already had.
            return colors.FirstOrDefault(x => x.rarity == rarity)?.colors;
        }

        private static void OnRecipeItemClicked(RecipeListItemData itemData) 
        {
            RecipeDetailsView.Show(
                RecipeDetailsData.FromSushiRecipe(itemData.Recipe, null),
                ReturnFromRecipeDetails
            );
        }

        private static void ReturnFromRecipeDetails() 
        {
            Baking.GUI.PhoneUI.PhoneController.Me.ForceOpenApp<SushiGachaApp, RecipeListView>();
        }

        [Serializable]
        private class RarityColors
        {
            public Rarity rarity;
            public RecipeColorBlock colors;
        }
    }
}
