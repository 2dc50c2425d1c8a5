/*
 * Fills a statistics window every time it is shown: days running, meals served, star and fame
 * bars, distance, highest tip, and unlocked/total counts with fill bars for dishes, three product
 * kinds and decorations. Everything is read fresh from manager singletons, so hiding and
 * re-showing the window (ScreenGUI.RefreshOpened) refreshes it. In sandbox mode, dishes and
 * decorations are shown as complete and product totals keep every group. Otherwise, product totals
 * only count groups that at least one recipe needs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUIRestaurantInfo : ScreenGUIWindowBase
    {
        [SerializeField] private Text daysRunningNumber;
        [SerializeField] private Text mealsServed;
        [SerializeField] private Text highestTip;
        [SerializeField] private Text distanceTaveled;
        [SerializeField] private Image avgStarsMask;
        [SerializeField] private Image highestRatingMask;

        [SerializeField] private Text txtUnlockedDishes;
        [SerializeField] private Text txtUnlockedProducts;
        [SerializeField] private Text txtUnlockedLiquids;
        [SerializeField] private Text txtUnlockedSpices;
        [SerializeField] private Text txtUnlockedDecos;


        [SerializeField] private Image imgUnlockedDishes;
        [SerializeField] private Image imgUnlockedProducts;
        [SerializeField] private Image imgUnlockedLiquids;
        [SerializeField] private Image imgUnlockedSpices;
        [SerializeField] private Image imgUnlockedDecos;

        public override void Show()
        {
            base.Show();
            // The day number is shown offset by one, so a DayNum of 0 displays as 1.
            daysRunningNumber.text = (PlayerStats.Me.DayNum + 1).ToString();
            mealsServed.text = PlayerStats.Me.TotalMealsServed.ToString();

            // An average of 4 stars fills 0.4 of the bar; Unity clamps fillAmount, so the bar is
            // full at 10.
            avgStarsMask.fillAmount = PlayerStats.Me.GetAverageRecipeStars() * 0.1f;
            // Each fame level is a fifth of the bar: level 3 fills 0.6 and level 5 fills it.
            highestRatingMask.fillAmount = PlayerStats.Me.GetMaxFameLevel() * 0.2f;

            // Meters become kilometers with two decimals, so 12345 m shows "12.35", followed by
            // the upper-cased localized unit.
            distanceTaveled.text = (PlayerStats.Me.GetTotalDistanceTravelledInMeters() * 0.001f).ToString("F2") + " " + Localization.Get("distance_km").ToUpper();

            highestTip.text = PlayerStats.Me.GetHighestTip().ToString("F2");

#pragma warning disable XS1003 // Use of SelectMany
            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) == false)
            {
                // Known and upgraded recipes are added together; 8 known plus 2 upgraded out of 20
                // shows "10/20" and fills half the bar.
                txtUnlockedDishes.text = (RecipesManager.Me.knownRecipes.Count + RecipesManager.Me.upgradedRecipes.Count).ToString() + "/" + RecipesManager.Me.GetRecipes().Count.ToString();
                imgUnlockedDishes.fillAmount = (RecipesManager.Me.knownRecipes.Count + RecipesManager.Me.upgradedRecipes.Count) / (float)RecipesManager.Me.GetRecipes().Count;
            }
            else
            {
                // Sandbox shows every recipe as unlocked, giving "n/n" and a full bar.
                txtUnlockedDishes.text = RecipesManager.Me.GetRecipes().Count.ToString() + "/" + RecipesManager.Me.GetRecipes().Count.ToString();
                imgUnlockedDishes.fillAmount = RecipesManager.Me.GetRecipes().Count / (float)RecipesManager.Me.GetRecipes().Count;
            }



            var products = ProductsManager.Me.GetProductGroupsTemplates();
            var allKitchensIds = ProductsManager.Me.GetAvailableProductsIDs();
            // These are deferred LINQ queries, and Except also drops duplicate ids. Each Count()
            // below reruns the whole chain against the current manager data.
            var allBasicProducts = products.Where(x => x.type.IsProduct()).Select(x => x.id).Except(GUIKitchen.Me.boxOfStuff.productsToIgnore);
            var allLiquids = products.Where(x => x.type.Is(ProductType.Liquid)).Select(x => x.id).Except(GUIKitchen.Me.boxOfStuff.productsToIgnore);
            var allSpices = products.Where(x => x.type.Is(ProductType.Spice)).Select(x => x.id).Except(GUIKitchen.Me.boxOfStuff.productsToIgnore);

            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) == false)
            {
                // Outside sandbox, totals only keep groups that some recipe needs, so ingredients
                // no dish uses do not count against the player.
                allBasicProducts = HideUnusedProducts(allBasicProducts);
            }
            // Unlocked means the group id is also among the kitchen's available ids; 12 available
            // out of 30 eligible shows "12/30" and fills 0.4.
            var kitchenBasicProducts = allBasicProducts.Intersect(allKitchensIds);

            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) == false)
            {
                allLiquids = HideUnusedProducts(allLiquids);
            }
            var kitchenLiquids = allLiquids.Intersect(allKitchensIds);

            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) == false)
            {
                allSpices = HideUnusedProducts(allSpices);
            }
            var kitchenSpices = allSpices.Intersect(allKitchensIds);


            txtUnlockedProducts.text = kitchenBasicProducts.Count().ToString() + "/" + allBasicProducts.Count().ToString();
            imgUnlockedProducts.fillAmount = kitchenBasicProducts.Count() / (float)allBasicProducts.Count();

            txtUnlockedLiquids.text = kitchenLiquids.Count().ToString() + "/" + allLiquids.Count().ToString();
            imgUnlockedLiquids.fillAmount = kitchenLiquids.Count() / (float)allLiquids.Count();

            txtUnlockedSpices.text = kitchenSpices.Count().ToString() + "/" + allSpices.Count().ToString();
            imgUnlockedSpices.fillAmount = kitchenSpices.Count() / (float)allSpices.Count();


            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) == false)
            {
                // The total is the first kitchen scene decoration's level count times 5; with 4
                // levels and 7 bought decorations this shows "7/20" and fills 0.35.
                txtUnlockedDecos.text = DecorationManager.Me.GetBoughtDecorations().Count.ToString() + "/" + (DecorationManager.Me.KitchenSceneDecorations[0].levels.Count * 5).ToString();
                imgUnlockedDecos.fillAmount = DecorationManager.Me.GetBoughtDecorations().Count / (float)(DecorationManager.Me.KitchenSceneDecorations[0].levels.Count * 5);
            }
            else
            {
                txtUnlockedDecos.text = (DecorationManager.Me.KitchenSceneDecorations[0].levels.Count * 5).ToString() + "/" + (DecorationManager.Me.KitchenSceneDecorations[0].levels.Count * 5).ToString();
                imgUnlockedDecos.fillAmount = DecorationManager.Me.KitchenSceneDecorations[0].levels.Count * 5 / (float)(DecorationManager.Me.KitchenSceneDecorations[0].levels.Count * 5);
            }


#pragma warning restore XS1003 // Use of SelectMany
        }

        /// <summary>
        /// Collects the needed products of every recipe, removes duplicates, and keeps only the
        /// input ids found among them, in input order. Liquids and spices go through it as well,
        /// and the recipe scan is rebuilt on each call.
        /// </summary>
        private IEnumerable<int> HideUnusedProducts(IEnumerable<int> allBasicProducts)
        {
            List<int> allRecipeProducts = new List<int>();
            foreach (Recipe recipe in RecipesManager.Me.GetRecipes())
            {
                allRecipeProducts.AddRange(recipe.GetRecipeNeededProducts(true));
            }

            IEnumerable<int> distinctProducts = allRecipeProducts.Distinct();

            return allBasicProducts.Intersect(distinctProducts);
        }
    }
}
