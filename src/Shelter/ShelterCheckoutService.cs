/*
 * Collects the dishes slotted at registered checkout points, scores each container against every
 * known recipe, and turns the results into per-dish summaries that drive cash, special-order
 * outcomes and faction radiation. A checkout pass typically runs CalculateSlottedDishSummaries,
 * then ApplyCheckoutDishesEffects, then ClearCheckoutPoints. Eligibility for both summarising and
 * clearing is shared through IsDishEligibleForCheckout, so quest dishes stay slotted until their
 * whole quest is complete. The service saves which containers sit at which points and restores
 * them when the save pack's AfterLoad calls Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Initialization;
using Newtonsoft.Json;
using Recipes;
using Recipes.Scoring;
using Shelter.Requirements;
using UnityEngine;
using LanleTix;
using WI;

namespace Shelter
{
    public class ShelterCheckoutService : IInitializable, ISaveable
    {
        /// <summary>
        /// Registration order matters: scans, summaries and load matching all walk this list front
        /// to back, and duplicates are rejected on add.
        /// </summary>
        private readonly List<ShelterCheckoutSpawnPoint> checkoutPoints = new();
        /// <summary>
        /// Reused buffer from the last CalculateSlottedDishSummaries call, exposed as
        /// CurrentDishSummaries; later calls clear and refill the same instance.
        /// </summary>
        private readonly List<CheckoutDishSummary> summaries = new();
        public IReadOnlyList<CheckoutDishSummary> CurrentDishSummaries => summaries;
        public IReadOnlyList<ShelterCheckoutSpawnPoint> CheckoutPoints => checkoutPoints;

        public bool Initialized { get; private set; }

        /// <summary>
        /// Repeat calls return early without invoking the callback, so only the first caller is
        /// notified.
        /// </summary>
        public void Initialize(Action initialized)
        {
            if (Initialized)
            {
                return;
            }

            Game.SaveLoadManager.RegisterToSave(this);
            Initialized = true;
            initialized?.Invoke();
        }

        /// <summary>
        /// Clears points and summaries as well as save registration, so points must register again
        /// after a later Initialize.
        /// </summary>
        public void Deinitialize()
        {
            checkoutPoints.Clear();
            summaries.Clear();
            Game.SaveLoadManager.UnregisterFromSave(this);
            Initialized = false;
        }

        public void RegisterCheckoutPoint(ShelterCheckoutSpawnPoint checkoutPoint)
        {
            if (!checkoutPoints.Contains(checkoutPoint))
            {
                checkoutPoints.Add(checkoutPoint);
            }
        }

        public void UnregisterCheckoutPoint(ShelterCheckoutSpawnPoint checkoutPoint)
        {
            checkoutPoints.Remove(checkoutPoint);
        }

        /// <summary>
        /// Processes cash reward, special orders and faction radiation for the given dish summaries
        /// </summary>
        public void ApplyCheckoutDishesEffects(IReadOnlyList<CheckoutDishSummary> dishSummaries)
        {
            // Cash excludes each summary's special-order profit, so only the non-order share of
            // TotalProfit is paid here.
            for (var x = 0; x < dishSummaries.Count; x++)
            {
                var summary = dishSummaries[x];

                PlayerStats.Me.ChangeCash(summary.TotalProfit - summary.SpecialOrderProfit, PlayerStats.CashType.PROFIT);

                if (summary.Choices.SpecialOrder != null)
                {
                    Game.CurrentShelterGameService.FactionsService.EndOrder(summary.Choices.SpecialOrder,
                        summary.DidCompleteOrder);
                }
            }

            // Radiation is recomputed from the dishes still slotted at the points, so this should
            // run before those dishes are cleared.
            var currentFaction = Game.CurrentShelterGameService.FactionsService.CurrentFaction;
            if (currentFaction != null)
            {
                currentFaction.Radiation = GetPredictedFactionRadiation(currentFaction);
            }
        }

        /// <summary>
        /// Creates a dish summary for each dish which is slotted for checkout.
        /// These summaries are saved to the CurrentDishSummaries of CheckoutService
        /// </summary>
        public List<CheckoutDishSummary> CalculateSlottedDishSummaries()
        {
            // The returned list is the shared summaries field, not a copy; holding on to it across
            // calls sees it overwritten.
            summaries.Clear();

            for (int i = 0; i < checkoutPoints.Count; i++)
            {
                var slottedDish = checkoutPoints[i].CurrentlySlottedDish;

                if (slottedDish != null && IsDishEligibleForCheckout(slottedDish))
                {
                    var summary = CalculateDishSummary(slottedDish.DishContainer, slottedDish.CheckoutChoices,
                        slottedDish.Score);
                    summaries.Add(summary);
                }
            }

            return summaries;
        }

        /// <summary>
        /// Destroys all dishes eligible for checkout
        /// </summary>
        public void ClearCheckoutPoints()
        {
            // Only eligible dishes are destroyed; quest dishes whose quest is incomplete stay
            // slotted for later passes.
            summaries.Clear();

            for (int i = 0; i < checkoutPoints.Count; i++)
            {
                var slottedDish = checkoutPoints[i].CurrentlySlottedDish;

                if (slottedDish != null && IsDishEligibleForCheckout(slottedDish))
                {
                    checkoutPoints[i].DestroySlottedDish();
                }
            }
        }

        /// <summary>
        /// Returns checkout dish of the first checkout matching the given container.
        /// If not containers are found, returns null.
        /// </summary>
        public ShelterCheckoutDish GetContainerCheckoutDish(Container container)
        {
            // Points are searched in registration order and compared by container reference, so
            // the first match wins.
            var checkout = checkoutPoints.Find(x =>
                x.CurrentlySlottedDish != null && x.CurrentlySlottedDish.DishContainer == container);

            return checkout?.CurrentlySlottedDish;
        }

        public bool IsContainerAwaitingCheckout(Container container)
        {
            var checkoutDish = GetContainerCheckoutDish(container);
            return checkoutDish != null;
        }

        /// <summary>
        /// Every known recipe is tried and the best quality score wins; the &gt;= comparison keeps
        /// the later recipe on ties.
        /// </summary>
        public ShelterCheckoutDishScore CalculateDishScore(Container container)
        {
            var score = new ShelterCheckoutDishScore();

            var questProducts = Game.Configurations.Shelter.Products.QuestProducts;

            var noModifiersChange = new RecipeModifiers(
                scoreM: 1.0f,
                orderType: Recipes.OrderType.Standard);

            foreach (var recipe in RecipesManager.Me.knownRecipes)
            {
                var recipeScore = RecipeScoreCalculator.QualityScore(recipe, container, out var mistakes,
                    out var componentDetailedScores, countExact: false, (List<int>)questProducts, noModifiersChange);

                // recipe list is ordered, take last
                if (recipeScore >= score.QualityScore)
                {
                    score.Recipe = recipe;
                    score.QualityScore = recipeScore;
                    score.mistakes = mistakes;
                    score.componentScores = componentDetailedScores;
                }
            }

            // When the known recipe list is empty, Recipe stays null but the remaining fields are
            // still filled in.
            if (score.Recipe == null)
            {
                Debug.LogError("Unable to determine dish recipe!", container);
            }

            score.Radiation = RadiationCalculator.Calculate(container);

            // Outside sandbox, quality 0.8 gives 0.8/0.25 = 3.2, rounded to 3, plus 1 if the
            // recipe radiation is correct, so 4; sandbox uses steps of 0.2, giving 4 with no
            // bonus.
            if (!Singleton<GameManager>.Me.IsSandboxMode)
            {
                score.Stars = Mathf.RoundToInt(score.QualityScore / 0.25f) + (score.IsRecipeRadiationCorrect ? 1 : 0);
            }
            else
            {
                score.Stars = Mathf.RoundToInt(score.QualityScore / 0.2f);
            }

            score.UsedProducts.AddRange(GetProductIdsInContainer(container));
            score.ContainerId = container.id;

            return score;
        }

        /// <summary>
        /// Reads choices.Faction for the favourite-ingredient and mood checks, so choices and its
        /// faction must be set.
        /// </summary>
        public CheckoutDishSummary CalculateDishSummary(Container container, ShelterCheckoutChoices choices,
            ShelterCheckoutDishScore score)
        {
            return new CheckoutDishSummary(score, choices, container)
            {
                DidUseFavouriteIngredient =
                    score.UsedProducts.Any(x => Game.Configurations.Shelter.Products.SpecialOrderAreProductsEqual(
                        x, choices.Faction.FavouriteProductId)),
                FactionMoodProfitBonus =
                    choices.Faction.Config.PreferredRadiationActive
                        ? Game.Configurations.Shelter.Factions.GetMoodProfitBonus(choices.Faction.CurrentMood)
                        : 0.0f,
            };
        }

        /// <summary>
        /// While the next-day coroutine runs, the summary snapshot is checked instead of the live
        /// points, since slotted dishes may already be cleared.
        /// </summary>
        public bool IsSpecialOrderAssigned(FactionOrder order)
        {
            if (Game.CurrentShelterGameService.ShelterDayFlowManager.DuringNextDayCoroutine)
            {
                foreach (var summary in summaries)
                {
                    if (summary.SpecialOrder == order)
                    {
                        return true;
                    }
                }

                return false;
            }

            foreach (var point in checkoutPoints)
            {
                // CheckoutChoices is null-checked here, unlike the other point scans.
                if (point.CurrentlySlottedDish != null && point.CurrentlySlottedDish.CheckoutChoices != null &&
                    point.CurrentlySlottedDish.CheckoutChoices.SpecialOrder == order)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stars at or below the non-rewarding threshold pay nothing: with a threshold of 2, 4
        /// stars pay 2 times the per-star tip and 1 star pays 0.
        /// </summary>
        public static float GetStarsTip(int stars)
        {
            return Mathf.Max(0,
                stars - Game.Configurations.Shelter.Common.CheckoutData.NonRewardingStars) *
                   Game.Configurations.Shelter.Common.CheckoutData
                       .TipPerDishQualityStar;
        }

        public static bool DoesDishMeetSpecialOrderCriteria(FactionOrder specialOrder,
            ShelterCheckoutDishScore dishScore)
        {
            return DoesDishMeetSpecialOrderCriteria(specialOrder, dishScore, out _, out _);
        }

        /// <summary>
        /// Score and requirement are reported separately so callers can tell which part failed; the
        /// result is true only when both pass.
        /// </summary>
        public static bool DoesDishMeetSpecialOrderCriteria(FactionOrder specialOrder,
            ShelterCheckoutDishScore dishScore,
            out bool passedScore, out bool passedCriteria)
        {
            passedScore = !dishScore.Failed;

            var requirements = specialOrder.OrderRequirements;

            switch (requirements.Type)
            {
                case OrderRequirements.RequirementType.Recipe:
                    passedCriteria = dishScore.Recipe.ID == requirements.RecipeId;
                    break;
                case OrderRequirements.RequirementType.Product:
                    passedCriteria = DoUsedProductsMatchSpecialOrderRequirements(dishScore.UsedProducts,
                        specialOrder.OrderRequirements.ProductIds);
                    break;
                case OrderRequirements.RequirementType.Radiation:
                    // RadiationBelow makes the level an upper bound, otherwise a lower bound; both
                    // comparisons include the level itself.
                    passedCriteria = requirements.RadiationBelow
                        ? dishScore.Radiation <= requirements.RadiationLevel
                        : dishScore.Radiation >= requirements.RadiationLevel;
                    break;
                case OrderRequirements.RequirementType.Vegetarian:
                    // All on an empty product list is true, so a dish with no products counts as
                    // vegetarian.
                    passedCriteria = dishScore.UsedProducts.All(
                        Game.Configurations.Shelter.Products.IsVegetarian);
                    break;
                default:
                    Debug.LogError("Special order requirement type not handled: " + requirements.Type);
                    // Unknown requirement types pass the criteria part, leaving the score alone to
                    // decide.
                    passedCriteria = true;
                    break;
            }

            return passedScore && passedCriteria;
        }

        /// <summary>
        /// Verifies that all required products are a part of the used products for the special order
        /// </summary>
        private static bool DoUsedProductsMatchSpecialOrderRequirements(IReadOnlyList<int> usedProducts,
            IReadOnlyList<int> requiredProducts)
        {
            // An empty required list returns true. Both sides are mapped through
            // SpecialOrderReplaceDerivativeProductId, so a product and the id it maps to count as
            // equal.
            for (int i = 0; i < requiredProducts.Count; i++)
            {
                int requiredProductId = requiredProducts[i];

                requiredProductId =
                    Game.Configurations.Shelter.Products.SpecialOrderReplaceDerivativeProductId(requiredProductId);

                bool foundProduct = false;

                for (var j = 0; j < usedProducts.Count; j++)
                {
                    int usedProductId = usedProducts[j];

                    usedProductId =
                        Game.Configurations.Shelter.Products
                            .SpecialOrderReplaceDerivativeProductId(usedProductId);

                    if (usedProductId == requiredProductId)
                    {
                        foundProduct = true;
                        break;
                    }
                }

                if (!foundProduct)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when the current faction has any active order, or its active quest has a dish or
        /// radiation requirement.
        /// </summary>
        public bool AnyCheckoutOptions()
        {
            var faction = Game.CurrentShelterGameService.FactionsService.CurrentFaction;
            if (faction == null)
            {
                return false;
            }

            for (var index = 0; index < faction.Orders.Count; index++)
            {
                if (faction.Orders[index].State == FactionOrderState.Active)
                {
                    return true;
                }
            }

            var activeQuest = faction.ActiveQuest;
            if (activeQuest == null)
            {
                return false;
            }

            for (var requirementIndex = 0; requirementIndex < activeQuest.Requirements.Count; requirementIndex++)
            {
                if (activeQuest.Requirements[requirementIndex].IsDishRequirement ||
                    activeQuest.Requirements[requirementIndex] is RadiationRequirement)
                {
                    return true;
                }
            }

            return false;
        }


        /// <returns>checkout with dish slotted for given special order, null if not found</returns>
        public ShelterCheckoutSpawnPoint FindCheckoutPoint(FactionOrder order)
        {
            // Reads dish.CheckoutChoices without a null check, so slotted dishes here are expected
            // to carry choices.
            foreach (var point in checkoutPoints)
            {
                var dish = point.CurrentlySlottedDish;
                if (dish != null && dish.CheckoutChoices.SpecialOrder == order)
                {
                    return point;
                }
            }

            return null;
        }

        /// <returns>checkout with dish slotted for given quest requirement and assignment number, null if not found</returns>
        public ShelterCheckoutSpawnPoint FindCheckoutPoint(FactionQuestRequirement requirement, int assignmentNumber)
        {
            foreach (var point in checkoutPoints)
            {
                var dish = point.CurrentlySlottedDish;

                if (dish != null &&
                    dish.CheckoutChoices.QuestRequirement == requirement &&
                    dish.CheckoutChoices.AssignmentNumber == assignmentNumber)
                {
                    return point;
                }
            }

            return null;
        }

        /// <summary>
        /// Some condition can modify the number of stars
        /// </summary>
        public int GetAdjustedDishStars(ShelterCheckoutDishScore score, DishRequirement dishReq)
        {
            // -1 means no required product, so neither exemption below applies.
            var requiredProductId = -1;

            if (dishReq != null)
            {
                requiredProductId = dishReq.RequiredProduct?.id ?? -1;
            }

            // A laxative in the dish zeroes the stars unless the requirement itself asks for it.
            if (requiredProductId != Game.Configurations.Shelter.Products.LaxativeId &&
                score.UsedProducts.Contains(Game.Configurations.Shelter.Products.LaxativeId))
            {
                return 0;
            }

            // With a dish requirement, stars come straight from quality in steps of 0.2, ignoring
            // the radiation bonus in score.Stars.
            var stars = (dishReq == null) ? score.Stars : Mathf.RoundToInt(score.QualityScore / 0.2f);

            // Stone essence costs one star unless required; the result is then clamped to 0..5.
            if (requiredProductId != Game.Configurations.Shelter.Products.StoneEssenceId &&
                score.UsedProducts.Contains(Game.Configurations.Shelter.Products.StoneEssenceId))
            {
                stars -= 1;
            }

            return Mathf.Clamp(stars, 0, 5);
        }

        /// <summary>
        /// Returns distinct ids from each part, each virtual part stat, and each flavour above
        /// 0.01, in first-seen order.
        /// </summary>
        public static List<int> GetProductIdsInContainer(Container container)
        {
            var result = new List<int>();

            void Add(int productId)
            {
                if (!result.Contains(productId))
                {
                    result.Add(productId);
                }
            }

            void AddFromPart(ProductPartStats partStats)
            {
                Add(partStats.productID);
                foreach (var flavour in partStats.takenFlavours)
                {
                    if (flavour.Value > 0.01f)
                    {
                        Add(flavour.Key);
                    }
                }
            }

            foreach (var productPart in container.GetPartsRecursive())
            {
                Add(productPart.ID);

                foreach (var productPartStats in productPart.virtualProductPartStats)
                {
                    AddFromPart(productPartStats);
                }
            }

            // Virtual parts are scanned again at container level, with duplicates dropped by Add.
            container.GetVirtualPartsRecursive().ForEach(AddFromPart);

            return result;
        }

        /// <summary>
        /// Progress is recounted from scratch: each slotted dish assigned to this requirement that
        /// meets its assigned requirements adds one.
        /// </summary>
        public void UpdateDishQuestRequirementProgress(FactionQuestRequirement requirement)
        {
            if (requirement == null || !requirement.IsDishRequirement)
            {
                return;
            }

            var progress = 0;

            foreach (var point in checkoutPoints)
            {
                if (point.CurrentlySlottedDish != null &&
                    point.CurrentlySlottedDish.CheckoutChoices.QuestRequirement == requirement &&
                    point.CurrentlySlottedDish.DoesMeetAssignedRequirements)
                {
                    progress++;
                }
            }

            requirement.Progress = progress;
        }

        /// <summary>
        /// The prediction is bounded by the radiation values involved. With faction radiation 3 and
        /// radiation-affecting dishes of 5 and 1, the range is 1..5, then narrowed to the
        /// configured faction limits before the summed change is clamped into it.
        /// </summary>
        public int GetPredictedFactionRadiation(ShelterFaction faction, ShelterCheckoutDishScore addedDish = null)
        {
            var factionRadiation = 0;

            var isAddedDishInCheckout = false;

            var (minRad, maxRad) = (faction.Radiation, faction.Radiation);

            bool DoesAffectRadiation(ShelterCheckoutChoices choices)
            {
                // Dishes for a quest or special order neither change radiation nor widen the
                // range.
                return choices.FactionQuest == null && choices.SpecialOrder == null;
            }

            void UpdateMinMax(int value, ref int min, ref int max)
            {
                if (value < minRad)
                {
                    minRad = value;
                }

                if (value > maxRad)
                {
                    maxRad = value;
                }
            }

            foreach (var point in checkoutPoints)
            {
                var dish = point.CurrentlySlottedDish;

                if (dish?.Score == null)
                {
                    continue;
                }

                // Compared by reference: if the added score is already slotted, it is counted once
                // through the loop instead of again below.
                if (dish.Score == addedDish) // subtle, but this is for already sent removal!!!
                {
                    isAddedDishInCheckout = true;
                }

                if (DoesAffectRadiation(dish.CheckoutChoices))
                {
                    // Only eligible dishes for this faction add a change, but any
                    // radiation-affecting dish widens the range, whichever faction it serves.
                    if (dish.CheckoutChoices.Faction == faction && IsDishEligibleForCheckout(dish))
                    {
                        factionRadiation += RadiationCalculator.FactionRadiationChange(dish.Score.Radiation,
                            faction.Radiation);
                    }

                    UpdateMinMax(dish.Score.Radiation, ref minRad, ref maxRad);
                }
            }

            // A prospective dish not yet slotted is added as if it were, so callers can preview
            // its effect.
            if (addedDish != null && !isAddedDishInCheckout)
            {
                factionRadiation += RadiationCalculator.FactionRadiationChange(addedDish.Radiation, faction.Radiation);
                UpdateMinMax(addedDish.Radiation, ref minRad, ref maxRad);
            }

            minRad = Mathf.Max(Game.Configurations.Shelter.Factions.MinFactionRadiation, minRad);
            maxRad = Mathf.Min(Game.Configurations.Shelter.Factions.MaxFactionRadiation, maxRad);

            return Mathf.Clamp(
                value: faction.Radiation + factionRadiation,
                min: minRad,
                max: maxRad);
        }

        /// <summary>
        /// Returns an array of products that were in the dish and either were excluded from the dish requirement or
        /// were unwanted ingredients - if the provided dish requirement is not null
        /// </summary>
        public static int[] GetUnwantedProducts(ShelterCheckoutDishScore dishScore, DishRequirement dishRequirement)
        {
            // Intersect yields distinct quest-product ids found in the dish.
            var result = dishScore.UsedProducts.Intersect(Game.Configurations.Shelter.Products.QuestProducts).ToList();

            if (dishRequirement != null && dishRequirement.RequiredProduct != null)
            {
                result.Remove(dishRequirement.RequiredProduct.id);
            }

            // When no quest products remain, the mistakes array itself is returned, not a copy.
            if (result.Count > 0)
            {
                result.AddRange(dishScore.mistakes.unwantedProductsIDs);
                return result.ToArray();
            }

            return dishScore.mistakes.unwantedProductsIDs;
        }

        #region ISaveable

        /// <summary>
        /// Reads FactionQuest whenever a quest requirement is set, so both are expected to be set
        /// together.
        /// </summary>
        private static bool IsDishEligibleForCheckout(ShelterCheckoutDish slottedDish)
        {
            return slottedDish.CheckoutChoices.QuestRequirement == null ||
                   slottedDish.CheckoutChoices.FactionQuest.AreAllRequirementsComplete();
        }

        public bool SaveInDefaultSave => false;

        /// <summary>
        /// Priority value passed to the save system with this pack.
        /// </summary>
        public int SavePriority => 800;

        public ISavePack SaveYourself()
        {
            return new Save(checkoutPoints);
        }

        /// <summary>
        /// Each point offers its candidate containers and takes the first saved entry whose global
        /// id matches one of them; unmatched points are left as they are.
        /// </summary>
        public void Load(Save save)
        {
            // Buffer reused for each point and cleared after each one.
            var containers = new List<Container>(capacity: 5);

            foreach (var point in checkoutPoints)
            {
                point.GetPotentialLoadedContainers(containers);

                if (FindSavedContainer(containers, save.checkoutPoints, out var container, out var containerSave))
                {
                    point.ApplySave(containerSave, container);
                }

                containers.Clear();
            }
        }

        /// <summary>
        /// Containers are checked in the order the point supplied them, and the first id match is
        /// returned.
        /// </summary>
        private bool FindSavedContainer(IReadOnlyList<Container> containers,
            IReadOnlyList<ShelterCheckoutSpawnPoint.Save> saves,
            out Container outContainer,
            out ShelterCheckoutSpawnPoint.Save outSave)
        {
            for (var i = 0; i < containers.Count; i++)
            {
                var c = containers[i];

                for (var j = 0; j < saves.Count; j++)
                {
                    var s = saves[j];

                    if (c.GlobalId == s.containerGlobalId)
                    {
                        (outContainer, outSave) = (c, s);
                        return true;
                    }
                }
            }

            (outContainer, outSave) = (null, null);
            return false;
        }

        /// <summary>
        /// Holds one entry per point that produced a save; points returning null from TryGetSave
        /// are left out.
        /// </summary>
        [System.Serializable]
        public class Save : ISavePack
        {
            public List<ShelterCheckoutSpawnPoint.Save> checkoutPoints;

            /// <summary>
            /// Used when deserialising JSON; checkoutPoints is then filled from the saved data.
            /// </summary>
            [JsonConstructor] private Save()
            {
            }

            public Save(IReadOnlyList<ShelterCheckoutSpawnPoint> shelterCheckoutSpawnPoints)
            {
                this.checkoutPoints = new List<ShelterCheckoutSpawnPoint.Save>();

                for (var i = 0; i < shelterCheckoutSpawnPoints.Count; i++)
                {
                    var save = shelterCheckoutSpawnPoints[i].TryGetSave();
                    if (save != null)
                    {
                        this.checkoutPoints.Add(save);
                    }
                }
            }

            /// <summary>
            /// No binary payload: returns false with a null buffer and an id of int.MinValue.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }

            public void BeforeSave()
            {
            }

            /// <summary>
            /// Restoring is handed to the current shelter game's checkout service, so its points
            /// must already be registered when this runs.
            /// </summary>
            public void AfterLoad()
            {
                Game.CurrentShelterGameService.CheckoutService.Load(this);
            }
        }

        #endregion
    }
}
