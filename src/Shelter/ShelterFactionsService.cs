/*
 * Creates every configured faction and runs their shared daily cycle: favourite product rerolls,
 * special order rerolls and timeouts, mood changes, and quest progress that unlocks follow-up
 * factions. Initialize builds the factions, FinishInitialization forces the first order reroll,
 * and UpdateAtEndOfDay advances one day. Each update builds one list of candidate products;
 * favourite picks are removed from it before special orders are rolled from it. Saving takes a
 * snapshot of all factions plus the reroll day counter, and the save's AfterLoad hands it back to
 * Load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Initialization;
using Configuration;
using Newtonsoft.Json;
using WI;

namespace Shelter
{
    public class ShelterFactionsService : IInitializable, ISaveable
    {
        public event Action<bool> CanTakeMoreOrdersChanged;
        public event Action<FactionOrder> OrderActivated;
        public event Action<FactionQuest> QuestActivated;

        // Cache
        List<ShelterFaction> factions = new List<ShelterFaction>();
        /// <summary>
        /// Orders that failed by timing out in the latest end-of-day update; cleared at the start
        /// of each update.
        /// </summary>
        List<FactionOrder> recentlyTimedOutOrders = new List<FactionOrder>();
        List<Recipe> recipesInUnlockOrder = new List<Recipe>();
        /// <summary>
        /// Days since special orders were last rerolled; a reroll happens once it reaches the
        /// configured interval, and then it returns to 0.
        /// </summary>
        int daysSinceOrdersReroll;

        public bool Initialized { get; private set; }
        public int DaysUntilAvailableOrdersReroll => FactionsConfig.OrdersRerollIntervalDays - daysSinceOrdersReroll;
        public bool CanTakeMoreOrders => ActiveOrdersCount < FactionsConfig.MaxActiveOrdersCount;

        public int ActiveOrdersCount
        {
            get
            {
                var faction = CurrentFaction;

                if (faction == null)
                {
                    return 0;
                }

                return faction.Orders.Count(o => o.State == FactionOrderState.Active);
            }
        }

        public IReadOnlyList<ShelterFaction> Factions => factions;
        /// <summary>
        /// The first active, uncompleted faction in configuration order, or null when there is
        /// none.
        /// </summary>
        public ShelterFaction CurrentFaction => factions.Find(x => x.IsActive && !x.IsCompleted);
        public FactionQuest CurrentQuest => CurrentFaction?.ActiveQuest;
        public IReadOnlyList<FactionOrder> RecentlyTimedOutOrders => recentlyTimedOutOrders;
        ShelterFactionsConfiguration FactionsConfig => Game.Configurations.Shelter.Factions;

        public IReadOnlyList<Recipe> RecipesInUnlockOrder => recipesInUnlockOrder;
        /// <summary>
        /// Ranks are assigned breadth first, because the start list grows while it is walked and
        /// the loop re-reads Count. Example: start faction A (rank 0) unlocks B, which gets rank 1
        /// and is appended; when B is reached, its unlock C gets rank 2. A faction reached twice
        /// keeps the rank from its later visit. That order then drives the recipe list. Calls after
        /// the first return early without invoking onInit.
        /// </summary>
        public void Initialize(Action onInit)
        {
            if (Initialized)
            {
                return;
            }

            var activeAtStart = new List<ShelterFaction>();

            foreach (ShelterFactionConfigurationData config in Game.Configurations.Shelter.Factions.Factions)
            {
                var faction = new ShelterFaction(config);
                factions.Add(faction);
                if (faction.IsActiveAtStart)
                {
                    faction.ActivateFaction();
                    activeAtStart.Add(faction);
                    faction.Rank = 0;
                }
            }

            for (int i = 0; i < activeAtStart.Count; i++)
            {
                var faction = activeAtStart[i];
                for (int j = 0; j < faction.Config.UnlockedFactionIds.Count; j++)
                {
                    var newFaction = GetFaction(faction.Config.UnlockedFactionIds[j]);
                    newFaction.Rank = faction.Rank + 1;
                    if (!activeAtStart.Contains(newFaction))
                    {
                        activeAtStart.Add(newFaction);
                    }
                }
            }

            GenerateSortedRecipesList(activeAtStart);

            Game.SaveLoadManager.RegisterToSave(this);
            Initialized = true;
            onInit?.Invoke();
        }
        /// <summary>
        /// Drops the listed event subscribers and unregisters from saving, so a later Initialize
        /// starts from an empty faction list.
        /// </summary>
        public void Deinitialize()
        {
            foreach (var faction in factions)
            {
                faction.Dispose();
            }

            daysSinceOrdersReroll = 0;
            factions.Clear();
            recentlyTimedOutOrders.Clear();
            recipesInUnlockOrder.Clear();
            CanTakeMoreOrdersChanged = null;
            OrderActivated = null;
            Game.SaveLoadManager.UnregisterFromSave(this);
            Initialized = false;
        }
        /// <summary>
        /// Setting the counter to the full interval makes DaysUntilAvailableOrdersReroll zero, so
        /// orders are rerolled now. Example: with an interval of 3 the counter goes to 3, then to
        /// 0.
        /// </summary>
        public void FinishInitialization()
        {
            daysSinceOrdersReroll = FactionsConfig.OrdersRerollIntervalDays;
            UpdateFavouriteProductsAndAvailableSpecialOrders();
        }
        /// <summary>
        /// The timed-out list is cleared first so it holds only this update's timeouts, and the
        /// counter is incremented before the reroll check.
        /// </summary>
        public void UpdateAtEndOfDay()
        {
            recentlyTimedOutOrders.Clear();
            daysSinceOrdersReroll++;
            UpdateFavouriteProductsAndAvailableSpecialOrders();
            UpdateActiveSpecialOrders();
            UpdateMood();
        }

        /// <summary>
        /// Strict filtering needs each product in the configured minimum number of known recipes;
        /// if nothing survives, only the exclusion filters apply. The favourite reroll removes each
        /// pick from this list, so the order reroll receives it without this round's favourites.
        /// </summary>
        void UpdateFavouriteProductsAndAvailableSpecialOrders()
        {
            // Filter out some base products without derivatives, as well as empty recipes (because they're special snowflakes with no product groups)
            var availableProductsIDs = GetProductsAvailableForOrders(FactionsConfig.FavouriteProductMinRecipeCount);

            // If after it's still not enough, do an emergency check just against banned types.
            if (availableProductsIDs.Count == 0)
            {
                availableProductsIDs = GetProductsAvailableForOrders(0);
                if (availableProductsIDs.Count == 0)
                {
                    Debug.LogError("Still not enough products. Weirdness ahead.");
                }
            }

            RerollFavouriteProducts(availableProductsIDs);

            if (DaysUntilAvailableOrdersReroll <= 0)
            {
                daysSinceOrdersReroll = 0;
                RerollAvailableOrders(availableProductsIDs);
            }
        }

        /// <summary>
        /// Called on unlock: active orders carry over to the new faction, and the counter is set to
        /// the full interval so both rerolls happen immediately.
        /// </summary>
        void UpdateFavouriteProductsAndAvailableSpecialOrders(ShelterFaction completedFaction, ShelterFaction unlockedFaction)
        {
            unlockedFaction.CopyActiveOrders(completedFaction);

            daysSinceOrdersReroll = FactionsConfig.OrdersRerollIntervalDays;
            UpdateFavouriteProductsAndAvailableSpecialOrders();
        }

        /// <summary>
        /// A day within preference moves mood one step toward Good; any other day drops it to Bad.
        /// Example: Bad, then two days in range gives Good, and one day out of range returns it to
        /// Bad.
        /// </summary>
        void UpdateMood()
        {
            foreach (var faction in factions)
            {
                if (!faction.IsActive || faction.IsCompleted)
                {
                    continue;
                }

                if (faction.IsCurrentRadiationWithinPreference)
                {
                    faction.IncreaseMood();
                }
                else
                {
                    faction.DecreaseMood();
                }
            }
        }
        /// <summary>
        /// Only active orders not assigned at checkout age. Infinite-duration orders count days but
        /// never time out; others fail through EndOrder, with its cash penalty, once DaysActive
        /// reaches DaysDuration. Example: with a duration of 2, the first update sets 1 and the
        /// second sets 2 and fails the order.
        /// </summary>
        void UpdateActiveSpecialOrders()
        {
            foreach (var faction in factions)
            {
                if (faction.IsCompleted || !faction.IsActive)
                {
                    continue;
                }

                foreach (FactionOrder factionOrder in faction.Orders)
                {
                    if (factionOrder.State != FactionOrderState.Active ||
                        Game.CurrentShelterGameService.CheckoutService.IsSpecialOrderAssigned(factionOrder))
                    {
                        continue;
                    }

                    factionOrder.DaysActive++;
                    if (factionOrder.OrderRequirements.HasInfiniteDuration)
                    {
                        continue;
                    }

                    if (factionOrder.DaysActive >= factionOrder.OrderRequirements.DaysDuration)
                    {
                        EndOrder(factionOrder, false);
                        recentlyTimedOutOrders.Add(factionOrder);
                    }
                }
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt never shifts entries not yet visited. Excluded types or IDs
        /// are dropped. A derivative mapping to another product is replaced in place when that
        /// product is absent, and dropped as a duplicate when it is present. The kept ID must then
        /// pass the recipe count. Example: for IDs 3 and 8 where 8 maps to 3, index 1 finds 3 at
        /// index 0 and removes 8.
        /// </summary>
        List<int> GetProductsAvailableForOrders(int minRecipeCount)
        {
            var availableProductsIDs = new List<int>(LanleTix.TemporalSingleton<ProductsManager>.Me.GetAvailableProductsIDs());
            for (int i = availableProductsIDs.Count - 1; i >= 0; i--)
            {
                int badProdId = availableProductsIDs[i];
                ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(badProdId);
                if (Game.Configurations.Shelter.Products.SpecialOrderExcludedProductTypes.Contains(productGroup.type) ||
                    Game.Configurations.Shelter.Products.SpecialOrderIsProductExcluded(badProdId))
                {
                    availableProductsIDs.RemoveAt(i);
                }
                else
                {
                    int inProdId = Game.Configurations.Shelter.Products.SpecialOrderReplaceDerivativeProductId(badProdId);
                    if (inProdId != badProdId)
                    {
                        int parentIndex = availableProductsIDs.IndexOf(inProdId);
                        if (parentIndex == -1)
                        {
                            availableProductsIDs[i] = inProdId;
                            badProdId = inProdId;
                            productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(inProdId);
                        }
                        else if (parentIndex != i)
                        {
                            availableProductsIDs.RemoveAt(i);
                            continue;
                        }
                    }

                    if (!IsProductInEnoughRecipes(badProdId, minRecipeCount))
                    {
                        availableProductsIDs.RemoveAt(i);
                    }
                }
            }

            return availableProductsIDs;
        }

        /// <summary>
        /// A limit of 0 or less accepts any product. Otherwise each known recipe counts once, for
        /// holding the product or, failing that, any base derivative, and the loop returns as soon
        /// as the limit is met. Example with a limit of 2: one recipe holding the product plus one
        /// holding only a derivative returns true.
        /// </summary>
        bool IsProductInEnoughRecipes(int prodId, int minRecipeCount)
        {
            if (minRecipeCount <= 0)
            {
                return true;
            }

            var knownRecipes = LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes;
            var baseDerivatives = Game.Configurations.Shelter.Products.SpecialOrderGetBaseProductDerivatives(prodId);

            int containedRecipeCount = 0;
            foreach (var recipe in knownRecipes)
            {
                if (recipe.DoesContainProduct(prodId))
                {
                    containedRecipeCount++;
                    if (containedRecipeCount >= minRecipeCount)
                    {
                        return true;
                    }
                }
                else if (baseDerivatives != null)
                {
                    foreach (var productGroup in baseDerivatives)
                    {
                        if (productGroup == null)
                        {
                            continue;
                        }

                        if (recipe.DoesContainProduct(productGroup.id))
                        {
                            containedRecipeCount++;
                            break; // we don't want to double-count the same recipe
                        }
                    }

                    if (containedRecipeCount >= minRecipeCount)
                    {
                        return true;
                    }
                }
            }

            return containedRecipeCount >= minRecipeCount;
        }
        /// <summary>
        /// Factions go in configuration order, and each faction's resulting favourite is removed
        /// from the shared list, so later factions pick without it. This also holds when a faction
        /// kept its old favourite for lack of choices. An empty list logs an error and changes
        /// nothing.
        /// </summary>
        void RerollFavouriteProducts(List<int> availableProductsIDs)
        {
            if (availableProductsIDs.Count == 0)
            {
                Debug.LogError("Can't reroll favourite products, received empty list.");
                return;
            }

            foreach (var faction in factions)
            {
                if (!faction.Config.FavouriteProductActive || !faction.IsActive || faction.IsCompleted)
                {
                    continue;
                }

                faction.RerollFavouriteProduct(availableProductsIDs);
                availableProductsIDs.Remove(faction.FavouriteProductId);
            }
        }

        public ShelterFaction GetFaction(int id)
        {
            return factions.FirstOrDefault(x => x.Id == id);
        }
        /// <summary>
        /// Marks the order Completed or Failed and changes the player's cash by its reward or
        /// penalty under the special orders cash type.
        /// </summary>
        public void EndOrder(FactionOrder order, bool isSuccess)
        {
            order.State = isSuccess ? FactionOrderState.Completed : FactionOrderState.Failed;

            PlayerStats.Me.ChangeCash(isSuccess ? order.CashReward : order.CashPenalty, PlayerStats.CashType.SPECIALORDERS);
        }
        /// <summary>
        /// Rerolls every order that is not active and not assigned at checkout, including completed
        /// and failed ones. Each rolled type is removed from the candidates so the faction's next
        /// order rolls another type; Remove drops one occurrence only. Product and recipe types are
        /// removed up front when nothing exists to roll them for.
        /// </summary>
        void RerollAvailableOrders(List<int> availableProductsIDs)
        {
            var availableRecipeIDs = LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes.Select(x => x.ID).ToList();
            var availableTypes = OrderRequirements.AVAILABLE_TYPES.ToList();

            if (availableProductsIDs.Count == 0)
            {
                Debug.LogError("Not enough available products, will not roll special orders for specific products.");
                availableTypes.Remove(OrderRequirements.RequirementType.Product);
            }
            if (availableRecipeIDs.Count == 0)
            {
                Debug.LogError("Not enough available recipes, will not roll special orders for specific recipes.");
                availableTypes.Remove(OrderRequirements.RequirementType.Recipe);
            }

            // this is done in a three step process, otherwise an order being rerolled may roll its own type yet again
            foreach (var faction in factions)
            {
                if (!faction.IsActive || faction.IsCompleted)
                {
                    continue;
                }

                var possibleOrders = faction.Orders;
                foreach (var factionOrder in possibleOrders)
                {
                    if (factionOrder.State != FactionOrderState.Active &&
                        Game.CurrentShelterGameService.CheckoutService.IsSpecialOrderAssigned(factionOrder) == false)
                    {
                        factionOrder.ResetAndReroll(availableTypes, availableRecipeIDs, availableProductsIDs);
                        availableTypes.Remove(factionOrder.OrderRequirements.Type);
                    }
                }

                // Appends every order's type, rolled or not, so the types removed above are
                // available again to the next faction.
                foreach (var factionOrder in possibleOrders)
                {
                    // reserve types of all orders
                    availableTypes.Add(factionOrder.OrderRequirements.Type);
                }
            }
        }

        /// <summary>
        /// The cap counts only CurrentFaction's active orders. CanTakeMoreOrdersChanged fires only
        /// when this activation reaches the cap; e.g. with a maximum of 3, activating the third
        /// order raises it with false.
        /// </summary>
        public bool ActivateFactionOrder(FactionOrder factionOrder)
        {
            // already active or faction inactive
            if (!factionOrder.Faction.IsActive || factionOrder.State != FactionOrderState.Available || !CanTakeMoreOrders)
            {
                return false;
            }

            factionOrder.State = FactionOrderState.Active;
            OrderActivated?.Invoke(factionOrder);
            if (!CanTakeMoreOrders)
            {
                CanTakeMoreOrdersChanged?.Invoke(CanTakeMoreOrders);
            }
            return true;
        }

        /// <summary>
        /// Every other faction listing this one among its unlocks must be active and completed. A
        /// faction that no faction lists passes whenever it is neither active nor completed.
        /// </summary>
        public bool CanActivateFaction(ShelterFaction factionToCheck)
        {
            if (factionToCheck.IsActive || factionToCheck.IsCompleted)
            {
                return false;
            }

            foreach (var faction in factions)
            {
                if (faction.Id == factionToCheck.Id ||
                    !faction.Config.UnlockedFactionIds.Contains(factionToCheck.Id))
                {
                    continue;
                }

                // a faction that unlocks this one has to be active and completed first
                if (!faction.IsActive || !faction.IsCompleted)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// After a faction's last quest, the first activatable faction is unlocked, inherits active
        /// orders, triggers an immediate reroll and gets its first quest. nextQuest stays null if
        /// nothing unlocks or no quest can start.
        /// </summary>
        public void CompleteQuest(FactionQuest quest, out FactionQuest nextQuest)
        {
            quest.CompleteQuest();

            // if last quest, check if we you can unlock new faction or start the next one
            if (quest.Faction.IsCompleted)
            {
                nextQuest = null;
                if (TryUnlockFaction(out ShelterFaction unlockedFaction))
                {
                    UpdateFavouriteProductsAndAvailableSpecialOrders(quest.Faction, unlockedFaction);
                    TryActivateNextQuest(unlockedFaction, out nextQuest);
                }
            }
            else
            {
                TryActivateNextQuest(quest.Faction, out nextQuest);
            }
        }

        /// <summary>
        /// Refuses during the tutorial, in sandbox mode, while a quest is active, or when no
        /// inactive quest is left. Otherwise it starts the first inactive quest in order.
        /// </summary>
        public bool TryActivateNextQuest(ShelterFaction faction, out FactionQuest activatedQuest)
        {
            activatedQuest = null;
            if (Game.CurrentShelterGameService.Tutorial.IsActive)
            {
                return false;
            }

            if (faction.ActiveQuest != null)
            {
                return false;
            }

            if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.ShelterSandbox) ||
                faction.NextQuest == null)
            {
                return false;
            }

            activatedQuest = faction.NextQuest;
            activatedQuest.ActivateQuest();
            QuestActivated?.Invoke(activatedQuest);
            return true;
        }
        /// <summary>
        /// Activates at most one faction per call: the first, in configuration order, that passes
        /// CanActivateFaction.
        /// </summary>
        public bool TryUnlockFaction(out ShelterFaction unlockedFaction)
        {
            foreach (var faction in factions)
            {
                if (CanActivateFaction(faction))
                {
                    faction.ActivateFaction();
                    unlockedFaction = faction;
                    return true;
                }
            }

            unlockedFaction = null;
            return false;
        }

        /// <summary>
        /// Returns each completed quest followed by its successor, plus quests started for active
        /// factions that had none. An unlocked faction later in the list already holds its new
        /// quest when reached, so it is checked in this same pass.
        /// </summary>
        public List<FactionQuest> ProgressQuests()
        {
            List<FactionQuest> progressedQuests = new List<FactionQuest>();

            foreach (var faction in factions)
            {
                FactionQuest currentQuest = faction.ActiveQuest;

                if (currentQuest != null)
                {
                    // CurrentQuest is null if faction is completed.
                    if (currentQuest.AreAllRequirementsComplete())
                    {
                        progressedQuests.Add(currentQuest);

                        //if all requirements complete, move on to the next quest (if there is one and this faction is unlocked))
                        Game.CurrentShelterGameService.FactionsService.CompleteQuest(currentQuest, out FactionQuest newQuest);

                        if (newQuest != null)
                        {
                            progressedQuests.Add(newQuest);
                        }
                    }
                }
                else
                {
                    // if there is no active quest and the faction is unlocked, we need to give it a kickstart (once done, it's set as active)
                    if (faction.IsActive && Game.CurrentShelterGameService.FactionsService.TryActivateNextQuest(faction, out FactionQuest newQuest))
                    {
                        progressedQuests.Add(newQuest);
                    }
                }
            }

            return progressedQuests;
        }

        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;
        /// <summary>
        /// Faction saves are matched by ID, so a faction without an entry keeps its state and
        /// unknown IDs are ignored.
        /// </summary>
        public void Load(Save save)
        {
            daysSinceOrdersReroll = save.daysSinceOrdersReroll;

            foreach (var faction in factions)
            {
                foreach (var factionSave in save.factionSaves)
                {
                    if (faction.Id == factionSave.id)
                    {
                        faction.ApplySave(factionSave);
                        break;
                    }
                }
            }
        }

        public ISavePack SaveYourself()
        {
            return new Save(daysSinceOrdersReroll, factions);
        }

        public int GetRecipeFactionSourceId(Recipe recipe)
        {
            return GetRecipeFactionSource(recipe).Id;
        }

        /// <summary>
        /// Returns the first faction, in faction and quest order, whose rewards unlock the recipe;
        /// otherwise the faction with ID 0, or null if none has it.
        /// </summary>
        public ShelterFaction GetRecipeFactionSource(Recipe recipe)
        {
            foreach (ShelterFaction faction in factions)
            {
                foreach (FactionQuest quest in faction.SortedQuests)
                {
                    foreach (QuestRewardNode reward in quest.Rewards)
                    {
                        if ((reward as RecipesRewardNode) is RecipesRewardNode recipesRewardNode && recipesRewardNode.RecipesToUnlock.Contains(recipe))
                        {
                            return faction;
                        }
                    }
                }
            }

            return GetFaction(0);
        }
        /// <summary>
        /// Reward recipes are gathered by faction, quest and reward order, each reward sorted by
        /// ascending ID. Recipes from no reward are collected separately. The two reversals cancel
        /// for the reward part. Example: rewards r1, r2 and other IDs 9 and 5 become r2, r1, 9, 5
        /// after the first reversal and append, then 5, 9, r1, r2.
        /// </summary>
        void GenerateSortedRecipesList(List<ShelterFaction> orderedFactionsList)
        {
            recipesInUnlockOrder.Clear();
            recipesInUnlockOrder.Capacity = LanleTix.TemporalSingleton<RecipesManager>.Me.Recipes.Count;
            foreach (var faction in orderedFactionsList)
            {
                foreach (var quest in faction.SortedQuests)
                {
                    foreach (var reward in quest.Rewards)
                    {
                        if (reward is RecipesRewardNode recipesRewardNode)
                        {
                            recipesInUnlockOrder.AddRange(recipesRewardNode.RecipesToUnlock.OrderBy(x => x.ID));
                        }
                    }
                }
            }

            // list them in reverse order so that the latest unlocks appear on top, but never-before added to the vendor list (i.e. those outside of quest rewards)
            // appear in reverse ID order by default
            List<Recipe> notInRecipeUnlock = new List<Recipe>(LanleTix.TemporalSingleton<RecipesManager>.Me.Recipes.Count - recipesInUnlockOrder.Count);
            foreach (var recipe in LanleTix.TemporalSingleton<RecipesManager>.Me.Recipes)
            {
                if (!recipesInUnlockOrder.Contains(recipe))
                {
                    notInRecipeUnlock.Add(recipe);
                }
            }

            // list in reverse order
            recipesInUnlockOrder.Reverse();
            recipesInUnlockOrder.AddRange(notInRecipeUnlock.OrderByDescending(x => x.ID));
            recipesInUnlockOrder.Reverse();
        }

        /// <summary>
        /// Holds the reroll counter and one save per faction. It reports no binary data, and
        /// AfterLoad hands itself to the current game's faction service.
        /// </summary>
        [Serializable]
        public class Save : ISavePack
        {
            public int daysSinceOrdersReroll;
            public List<ShelterFaction.Save> factionSaves;

            [JsonConstructor]
            Save()
            {
            }

            public Save(int daysSinceOrdersReroll, IReadOnlyList<ShelterFaction> factions)
            {
                this.daysSinceOrdersReroll = daysSinceOrdersReroll;
                factionSaves = new List<ShelterFaction.Save>(factions.Count);
                foreach (ShelterFaction faction in factions)
                {
                    factionSaves.Add(faction.CreateSave());
                }
            }

            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = Int32.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data) {}
            public void BeforeSave() {}

            public void AfterLoad()
            {
                Game.CurrentShelterGameService.FactionsService.Load(this);
            }
        }
    }
}
