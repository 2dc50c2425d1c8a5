/*
 * Tutorial quest condition built from serialized lists of items to buy, items to sell and recipes
 * to unlock. Apply turns these lists into runtime dictionaries and can create a quest panel entry
 * for each goal. While the component is enabled, trade and recipe events from the game service
 * advance progress. Check passes once every tracked buy and sell item has reached its quantity and
 * no tracked recipe is still locked. Apply must run before events arrive, because the handlers
 * only look at the runtime dictionaries.
 */
using AssetBundles;
using CS.Quests;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
  public class CSQCShelterCaravanTradeEvents : CSQuestCondition
  {
    /// <summary>
    /// Serialized goal for one item; VirtualQuantity is the runtime progress towards Quantity and
    /// is reset by CreateQuests.
    /// </summary>
    [Serializable]
    private class ItemData
    {
      [SerializeField] private int itemId;
      public int ItemId { get { return this.itemId; } }

      [SerializeField] private AssetBundleType assetBundleType;
      public AssetBundleType AssetBundleType { get { return this.assetBundleType; } }

      [SerializeField] private int quantity;
      public int Quantity { get { return this.quantity; } }

      public int VirtualQuantity { get; set; }
    }

    [SerializeField] private string buyLocalizationKey = string.Empty;
    [SerializeField] private string sellLocalizationKey = string.Empty;
    [SerializeField] private string unlockRecipeLocalizationKey = string.Empty;

    /// <summary>
    /// Runtime goals keyed by the ItemData instances themselves, each paired with its quest panel
    /// entry, or null when no quest was created.
    /// </summary>
    private Dictionary<ItemData, QIShelterCaravanTrade> itemsToBuyRuntime = new Dictionary<ItemData, QIShelterCaravanTrade>();
    private Dictionary<ItemData, QIShelterCaravanTrade> itemsToSellRuntime = new Dictionary<ItemData, QIShelterCaravanTrade>();
    /// <summary>
    /// Recipe ids still to unlock. Entries are removed as recipes unlock, so an empty dictionary
    /// means this part is done.
    /// </summary>
    private Dictionary<int, QIStandard> recipesToUnlockRuntime = new Dictionary<int, QIStandard>();

    /// <summary>
    /// True while any buy or sell goal is tracked.
    /// </summary>
    public bool QuestActive
    {
      get { return this.itemsToBuyRuntime.Any()
                  || this.itemsToSellRuntime.Any();
      }
    }
    /// <summary>
    /// When false, goals are still tracked but without quest panel entries, and their values are
    /// null.
    /// </summary>
    [SerializeField] private bool createQuest = false;

    [SerializeField] private List<ItemData> itemsToBuy = null;
    [SerializeField] private List<ItemData> itemsToSell = null;
    [SerializeField] private List<int> recipesToUnlock = null;

    /// <summary>
    /// ContextMenu lets Apply be run from the component's inspector menu.
    /// </summary>
    [ContextMenu("Apply")]
    public override void Apply()
    {
      base.Apply();
      // createdQuests is cleared first so that CreateQuests and CreateUnlockRecipeQuests fill it
      // with this run's entries only.
      createdQuests.Clear();
      ProcessItemsToUnlock();
      // Only the buy list is checked against current stock.
      CreateQuests(itemsToBuy, itemsToBuyRuntime, buyLocalizationKey, true);
      CreateQuests(itemsToSell, itemsToSellRuntime, sellLocalizationKey);
      CreateUnlockRecipeQuests();
    }

    private void ProcessItemsToUnlock()
    {

    }

    private void CreateQuests(List<ItemData> itemData, Dictionary<ItemData, QIShelterCaravanTrade> resultList,
                              string questLocalizationKey, bool checkWithStock = false)
    {
      resultList.Clear();
      foreach (var item in itemData)
      {
        item.VirtualQuantity = 0;
        QIShelterCaravanTrade questItem = null;
        // With stock checking, an item already held in at least the required amount is skipped
        // entirely; otherwise progress starts at the held amount. For example, needing 5 with 3 in
        // stock gives VirtualQuantity 3, so 2 more purchases complete the goal.
        if (checkWithStock)
        {
          int stockedQuantity;
          // Products and parts are counted in limited stock and virtual items through the trade
          // service; items of any other type start at zero.
          if ((item.AssetBundleType == AssetBundleType.PRODUCTS || item.AssetBundleType == AssetBundleType.PARTS) && Game.CurrentShelterGameService.LimitedProductManager != null
              && Game.CurrentShelterGameService.LimitedProductManager.TryGetProductCount(item.ItemId, out stockedQuantity))
          {
            if (stockedQuantity >= item.Quantity)
              continue;
            item.VirtualQuantity = stockedQuantity;
          }
          else if (item.AssetBundleType == AssetBundleType.VIRTUAL && Game.CurrentShelterGameService.Trade.TryGetVirtualProductQuantity(item.ItemId, out stockedQuantity))
          {
            if (stockedQuantity >= item.Quantity)
              continue;
            item.VirtualQuantity = stockedQuantity;
          }
        }
        if (createQuest)
        {
          var priceData = Game.Configurations.Common.Prices.GetPriceData(item.ItemId, item.AssetBundleType);
          // Missing price data logs an error and stores a null entry, so the goal is still tracked
          // without a panel entry.
          if (priceData != null)
            questItem = QuestsPanel.Me.ReportQuestShelterCaravanTrade(TargetStep, questLocalizationKey, priceData.LocID, item.Quantity);
          else
            Debug.LogError(string.Format("Couldn't find price data for {0} of {1}", item.ItemId, item.AssetBundleType));
          createdQuests.Add(questItem);
        }
        resultList.Add(item, questItem);
      }
    }
    private void CreateUnlockRecipeQuests()
    {
      recipesToUnlockRuntime.Clear();
      foreach (var recipeToUnlock in recipesToUnlock)
      {
        QIStandard questItem = null;
        // Recipes the player already knows are not tracked at all.
        if (!LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes.Any(recipeData => recipeData.ID == recipeToUnlock))
        {
          if (createQuest)
          {
            questItem = QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { unlockRecipeLocalizationKey }, new string[] { "recipe_" + recipeToUnlock }
            ) as QIStandard;
            createdQuests.Add(questItem);
          }
          recipesToUnlockRuntime.Add(recipeToUnlock, questItem);
        }
      }
    }

    public override bool Check()
    {
      return CheckCompletedQuests();
    }

    protected virtual void OnEnable()
    {
      Game.CurrentShelterGameService.Trade.ItemBought += HandleOnItemBought;
      Game.CurrentShelterGameService.Trade.ItemSold += ItemSold;
      LanleTix.TemporalSingleton<RecipesManager>.Me.RecipeUnlocked += HandleOnRecipeUnlocked;
    }

    protected virtual void OnDisable()
    {
      Game.CurrentShelterGameService.Trade.ItemBought -= HandleOnItemBought;
      Game.CurrentShelterGameService.Trade.ItemSold -= ItemSold;
      LanleTix.TemporalSingleton<RecipesManager>.Me.RecipeUnlocked -= HandleOnRecipeUnlocked;
    }


    /// <summary>
    /// Updates every buy goal matching the bought item's id and type. The absolute quantity is
    /// added and clamped to Quantity: needing 4 with 3 done, buying 2 gives 5, clamped to 4. Any
    /// quest entry shows the new value.
    /// </summary>
    private void HandleOnItemBought(Configuration.PricesConfigurationData.PriceData priceData, int quantity)
    {
      foreach (var itemPair in itemsToBuyRuntime)
      {
        if (itemPair.Key.ItemId == priceData.Id && itemPair.Key.AssetBundleType == priceData.AssetBundleType)
        {
          quantity = Mathf.Abs(quantity);
          itemPair.Key.VirtualQuantity += quantity;
          itemPair.Key.VirtualQuantity = Mathf.Clamp(itemPair.Key.VirtualQuantity, 0, itemPair.Key.Quantity);
          if (itemPair.Value != null)
            itemPair.Value.SetQuestValue(itemPair.Key.VirtualQuantity);
        }
      }
    }

    /// <summary>
    /// Applies the same progress rule as HandleOnItemBought to sell goals; the absolute value also
    /// covers a negative sold quantity.
    /// </summary>
    private void ItemSold(Configuration.PricesConfigurationData.PriceData priceData, int quantity)
    {
      foreach (var itemPair in itemsToSellRuntime)
      {
        if (itemPair.Key.ItemId == priceData.Id && itemPair.Key.AssetBundleType == priceData.AssetBundleType)
        {
          quantity = Mathf.Abs(quantity);
          itemPair.Key.VirtualQuantity += quantity;
          itemPair.Key.VirtualQuantity = Mathf.Clamp(itemPair.Key.VirtualQuantity, 0, itemPair.Key.Quantity);
          if (itemPair.Value != null)
            itemPair.Value.SetQuestValue(itemPair.Key.VirtualQuantity);
        }
      }
    }

    /// <summary>
    /// Finishes the matching quest entry, if any, and stops tracking the recipe; ids that are not
    /// tracked are ignored.
    /// </summary>
    private void HandleOnRecipeUnlocked(int recipeId)
    {
      if (recipesToUnlockRuntime.ContainsKey(recipeId))
      {
        var questStandard = recipesToUnlockRuntime[recipeId];
        if (questStandard != null)
          questStandard.FinishQuest();
        recipesToUnlockRuntime.Remove(recipeId);
      }
    }

    /// <summary>
    /// Empty dictionaries count as complete, so an Apply with no goals makes Check pass at once.
    /// </summary>
    private bool CheckCompletedQuests()
    {
      foreach (var itemPair in itemsToBuyRuntime)
      {
        if (itemPair.Key.VirtualQuantity < itemPair.Key.Quantity)
          return false;
      }
      foreach (var itemPair in itemsToSellRuntime)
      {
        if (itemPair.Key.VirtualQuantity < itemPair.Key.Quantity)
          return false;
      }
      if (recipesToUnlockRuntime.Count > 0)
        return false;
      return true;
    }
  }

}
