/*
 * Keeps unlocked product IDs in a list and shows matching product objects in the scene. Unlocking
 * cascades to connected products, and outside sandbox, the first-play tutorial and cooking school
 * it can announce the unlock over the intercom. It then raises the unlock event. ResetProducts
 * adds unlocks from known recipes and the starting lists, then shows only unlocked products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.CookingSchool;
using UnityEngine;

public class ShelterProductsManager : ProductsManager
{
    [HideInInspector]
    public List<int> listOfAvailableProductsIDs;
    
    public override List<int> GetAvailableProductsIDs() 
    {
        return listOfAvailableProductsIDs;
    }
    
    public override bool IsProductUnlocked(int id) 
    {
        // While cooking school is active every ID counts as unlocked, whatever the list holds.
        return listOfAvailableProductsIDs.Contains(id) || CookSchoolManager.Active;
    }
    
    public override void UnlockProduct(int id, bool notify = false) {
        var group = GetProductGroup(id);
        // IDs without a product group are ignored. The Contains check also ends recursion when
        // products link to each other. If A links to B and B to A, unlocking A adds A, then B,
        // whose call back to A returns at once.
        if (group == null || listOfAvailableProductsIDs.Contains(id))
            return;

        listOfAvailableProductsIDs.Add(id);
        foreach (int connectedProduct in Game.Configurations.Common.Products.GetConnectedProducts(id))
        {
            // Connected products are unlocked without notify, so only the requested product is
            // announced.
            UnlockProduct(connectedProduct);
        }

        if (notify 
            && !LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox) 
            && !FirstPlayTutorial.Active 
            && !CookSchoolManager.Active)
        {
            EventsManager.Me.CreateIntercomCustomEvent("EVENT_INGREDIENT_UNLOCKED", Intercom.Speaker.Cook, Intercom.Attitude.Positive, new []{ "product_" + id});
        }

        // SETS ALL PRODUCTS IN SCENE
        if(productsInScene != null)
        {
            // Only inactive objects of this product group are switched on.
            Product[] productsToBeActive = productsInScene.Where(p => p != null
                                                                      && p.group != null
                                                                      && p.group.id == id
                                                                      && !p.gameObject.activeSelf)
                .ToArray();
            
            foreach (Product product in productsToBeActive)
            {
                product.gameObject.SetActive(true);
            }
        }
        
        InvokeUnlockProductEvent(id);
    }
    
    /// <summary>
    /// Adds to the existing list; nothing in this method removes IDs.
    /// </summary>
    public override void ResetProducts() {
        FindProductsInScene();

        // Unlock initial products and their links
        var knownRecipes = LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes;
        foreach (Recipe knownRecipe in knownRecipes)
        {
            UnlockProducts(knownRecipe.GetRecipeNeededProducts());
        }

        foreach (var group in additionalStartingProducts)
        {
            UnlockProduct(group.id);
        }
        
        foreach (var productId in Game.Configurations.Common.Products.UnlockedAtStartProductsIDs)
        {
            UnlockProduct(productId);
        }

        // Active only unlocked products
        foreach (var product in productsInScene)
        {
            // Null products or products without a group keep their current active state.
            if(product == null || product.group == null) continue;
            // With cooking school active this activates every product that has a group.
            product.gameObject.SetActive(IsProductUnlocked(product.group.id));
        }
    }
}
