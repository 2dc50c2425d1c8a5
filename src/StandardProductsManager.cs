/*
 * Keeps the list of unlocked product IDs and shows or hides the scene's product objects to match
 * it. ResetProducts rebuilds the list from known recipes, extra starting products and configured
 * start IDs, then deactivates each scene product whose group is not listed. UnlockProduct adds one
 * ID, recursively unlocks connected products, activates matching inactive objects and raises the
 * unlock event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RecipeMenu;

public class StandardProductsManager : ProductsManager
{
    [HideInInspector]
    public List<int> listOfAvailableProductsIDs;

    public override List<int> GetAvailableProductsIDs()
    {
        return listOfAvailableProductsIDs;
    }

    public override bool IsProductUnlocked(int id)
    {
        // In cooking school mode every ID counts as unlocked, whatever the list holds.
        return listOfAvailableProductsIDs.Contains(id) || CS.CookingSchool.CookSchoolManager.Active;
    }

    public override void UnlockProduct(int id, bool notify = false)
    {
        // Does nothing when no scene products are known or the ID is already listed. The ID is
        // added before its dependencies, so this check also stops recursion through products
        // connected back to each other.
        if (productsInScene != null && productsInScene.Count > 0 && !listOfAvailableProductsIDs.Contains(id))
        {
            listOfAvailableProductsIDs.Add(id);

            var dependencies = Game.Configurations.Common.Products.GetConnectedProducts(id);

            foreach (var productID in dependencies)
            {
                // Connected products are unlocked without notify, so only the requested product
                // can trigger the intercom message.
                UnlockProduct(productID);
            }

            if (notify && !LanleTix.Singleton<GameManager>.Me.IsSandboxMode &&
                !FirstPlayTutorial.Active && !CS.CookingSchool.CookSchoolManager.Active)
            {
                LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_INGREDIENT_UNLOCKED", Intercom.Speaker.Cook, Intercom.Attitude.Positive, new string[] { $"product_{id}" });
            }

            // Only inactive objects of this group are switched on; null products or groups are
            // skipped.
            foreach (var product in productsInScene.Where(p => p != null && p.group != null && p.group.id == id && !p.gameObject.activeSelf))
            {
                product.gameObject.SetActive(true);
            }

            InvokeUnlockProductEvent(id);
        }
    }

    public override void ResetProducts()
    {
        FindProductsInScene();

        // Without scene products the previous list is left unchanged.
        if (productsInScene == null)
            return;

        listOfAvailableProductsIDs = new List<int>();
        foreach (Recipe recipe in RecipesManager.Me.knownRecipes)
        {
            this.UnlockProducts(recipe.GetRecipeNeededProducts(true), false);
        }

        foreach (ProductGroup startingProduct in this.additionalStartingProducts)
        {
            UnlockProduct(startingProduct.id);
        }

        foreach (var productID in Game.Configurations.Common.Products.UnlockedAtStartProductsIDs)
        {
            UnlockProduct(productID);
        }

        // Hiding runs last, so everything unlocked above stays active and only unlisted groups are
        // deactivated.
        foreach (Product product in productsInScene)
        {
            if (!(product == null) && !(product.group == null) && !listOfAvailableProductsIDs.Contains(product.group.id))
            {
                product.gameObject.SetActive(false);
            }
        }
    }
}
