/*
 * Tracks which products are unlocked by delegating to the baking service's content-unlock store.
 * It mirrors that state in the scene by activating the product objects whose group is unlocked.
 * Unlocking cascades to connected products. ResetProducts rebuilds unlocked state from the
 * starting lists, then syncs every scene object's visibility to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking;
using static Intercom;

public class BakingProductsManager : ProductsManager
{
    public override List<int> GetAvailableProductsIDs()
    {
      List<int> availableProductsIds = new List<int>();
      foreach (KeyValuePair<int, ProductGroup> keyValuePair in this.productsDict)
      {
        // A missing BakingService counts as locked, so without the service the list comes back
        // empty.
        if (Game.Services.GetService<BakingService>()?.ContentUnlock.IsUnlocked(Baking.ContentUnlockType.Product, keyValuePair.Key) ?? false)
          availableProductsIds.Add(keyValuePair.Key);
      }
      return availableProductsIds;
    }

    public override bool IsProductUnlocked(int id)
    {
      return Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(Baking.ContentUnlockType.Product, id);
    }

    public override void UnlockProduct(int id, bool notify = false)
    {
      // This early return also ends cycles when connected products point back at each other,
      // because an already unlocked product is not visited again.
      if (this.IsProductUnlocked(id))
        return;
      Game.Services.GetService<BakingService>().ContentUnlock.Unlock(Baking.ContentUnlockType.Product, id);
      // Recursive calls use notify's default of false, so only the directly requested product can
      // raise the intercom event.
      foreach (int connectedProduct in Game.Configurations.Common.Products.GetConnectedProducts(id))
        this.UnlockProduct(connectedProduct);
      // Without scene products, no event is raised and nothing is activated, but the unlock itself
      // is already stored.
      if (this.productsInScene == null || this.productsInScene.Count <= 0)
        return;
      if (notify && !LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
        LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_INGREDIENT_UNLOCKED", Speaker.Cook, Attitude.Positive, new string[1]
        {
          "product_" + id
        });
      // Only inactive objects of the matching group are switched on.
      foreach (Product product in this.productsInScene.Where<Product>(p => p != null && p.group != null && p.group.id == id && !p.gameObject.activeSelf).ToArray<Product>())
        product.gameObject.SetActive(true);
    }

    public override void ResetProducts()
    {
      this.FindProductsInScene();
      if (this.productsInScene == null)
        return;
      foreach (ProductGroup startingProduct in this.additionalStartingProducts)
        this.UnlockProduct(startingProduct.id);
      foreach (int unlockedAtStartProductsId in (IEnumerable<int>) Game.Configurations.Common.Products.UnlockedAtStartProductsIDs)
        this.UnlockProduct(unlockedAtStartProductsId);
      // Objects whose group is still locked are explicitly deactivated, so the scene matches the
      // stored unlock state.
      foreach (Product product in this.productsInScene)
      {
        if (product != null && product.group != null)
          product.gameObject.SetActive(this.IsProductUnlocked(product.group.id));
      }
    }
}
