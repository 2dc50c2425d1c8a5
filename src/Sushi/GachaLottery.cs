/*
 * Picks a sushi recipe to unlock or upgrade as a gacha prize. On first use through CanRun or Run,
 * it reads the sushi configuration and builds three things: one pool per concrete rarity holding
 * that rarity's upgradable recipes, a queue of recipes granted by progression, and one ruleset per
 * configured gacha ruleset. Before each decision it refreshes every pool from the recipes manager,
 * moving recipes from unavailable to locked-available to unlocked-not-maxed, and dropping maxed
 * ones. Run then picks a rarity by configured weight within the ruleset, picks a recipe of that
 * rarity, and upgrades it through the recipes manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

namespace Sushi
{
    public class GachaLottery
    {
        /// <summary>
        /// There is one entry per Rarity value except Unknown, so an Unknown rarity must be
        /// filtered out before any lookup.
        /// </summary>
        private readonly Dictionary<Rarity, RarityData> recipesByRarity = new Dictionary<Rarity, RarityData>();
        /// <summary>
        /// Indexed by the rulesetId passed to Run, in the order the rulesets appear in the
        /// configuration.
        /// </summary>
        private readonly List<Ruleset> rulesets = new List<Ruleset>();
        /// <summary>
        /// These recipes enter a rarity pool only once the recipes manager reports them unlocked.
        /// </summary>
        private readonly List<SushiRecipe> recipesUnlockedByProgression = new List<SushiRecipe>();

        /// <summary>
        /// Set by Init, which CanRun and Run call lazily, so the configuration is read on first use
        /// rather than at construction.
        /// </summary>
        private bool isInit;

        private static SushiRecipesManager RecipesManager => Game.CurrentSushiGameService.Recipes;

        private void Init()
        {
            var allRecipes = Game.Configurations.Sushi.Recipes.SushiRecipes;
            var unlockedByProgression = Game.Configurations.Sushi.Progression.RecipesUnlockedByLevelUps
                .Select(x => Game.Configurations.Sushi.Recipes.GetSushiRecipe(x))
                .Where(x => x != null);

            // Level-up recipe ids that resolve to no recipe were dropped above. Upgradable recipes
            // with rarity Unknown are queued here as well, so they can join the Common pool once
            // unlocked.
            recipesUnlockedByProgression.AddRangeDistinct(unlockedByProgression);
            recipesUnlockedByProgression.AddRangeDistinct(allRecipes.Where(x => x.IsUpgradable && x.RecipeRarity == Rarity.Unknown));

            // Every pool starts with all of its upgradable recipes in unavailableRecipes, and the
            // first cache update sorts them into the other lists.
            var allRarities = (Rarity[])Enum.GetValues(typeof(Rarity));
            foreach (var rarity in allRarities)
            {
                if (rarity == Rarity.Unknown)
                {
                    continue;
                }

                var upgradableRecipes = allRecipes.Where(x => x.IsUpgradable && x.RecipeRarity == rarity);
                var rarityData = new RarityData(upgradableRecipes);

                recipesByRarity.Add(rarity, rarityData);
            }

            foreach (var rulesetConfig in Game.Configurations.Sushi.Progression.Gacha.Rulesets)
            {
                // excludedRarities holds every Rarity value that is not allowed, which can include
                // Unknown. AddRaritiesWithState skips Unknown, so that value never reaches the
                // missing dictionary key.
                rulesets.Add(new Ruleset
                {
                    allowedRarities = rulesetConfig.AllowedRarities,
                    excludedRarities = allRarities.Except(rulesetConfig.AllowedRarities).ToList(),
                    unlockRecipeWeight = rulesetConfig.UnlockRecipeWeight
                });
            }

            isInit = true;
        }

        /// <summary>
        /// Returns true while at least one rarity pool is not Maxed, after refreshing the pools.
        /// </summary>
        public bool CanRun()
        {
            if (!isInit)
            {
                Init();
            }

            UpdateRecipesStateCache();

            return recipesByRarity.Values.Any(x => x.CurrentState != RarityData.State.Maxed);
        }

        /// <summary>
        /// Returns default, with a null Recipe, in three cases: rulesetId is out of range, no
        /// rarity is picked, or the picked pool has no candidate. With guaranteedUnlock, the rarity
        /// choice prefers pools that still have locked recipes.
        /// </summary>
        public GachaResult Run(int rulesetId, bool guaranteedUnlock)
        {
            if (!isInit)
            {
                Init();
            }

            if (!rulesets.IndexWithinRange(rulesetId))
            {
                return default;
            }

            UpdateRecipesStateCache();
            var ruleset = rulesets[rulesetId];
            var allowedRarities = ComputeAllowedRarities(ruleset, guaranteedUnlock);
            // A result of Unknown is treated as no pick.
            var selectedRarity = SelectRandomRecipeRarity(allowedRarities);

            if (selectedRarity == Rarity.Unknown)
            {
                return default;
            }

            var rarityData = recipesByRarity[selectedRarity];

            return guaranteedUnlock ? RunGuaranteedUnlock(rarityData) : RunNormal(rarityData, ruleset.unlockRecipeWeight);
        }

        /// <summary>
        /// Progression recipes are placed first. Then, for each pool, maxed unlocked recipes are
        /// dropped before locked-available and unavailable recipes are promoted. Moves in this
        /// class only go toward unlocked and then out; nothing returns a recipe to an earlier list.
        /// </summary>
        private void UpdateRecipesStateCache()
        {
            var recipesManager = RecipesManager;

            TryAddRecipesFromProgressionToUpgradePool();

            foreach (var rarityData in recipesByRarity.Values)
            {
                UpdateUnlockedRecipes(rarityData, recipesManager);
                UpdateLockedAvailableRecipes(rarityData, recipesManager);
                UpdateUnavailableRecipes(rarityData, recipesManager);
            }
        }

        private void TryAddRecipesFromProgressionToUpgradePool()
        {
            var recipesManager = RecipesManager;

            // Walks backwards so that RemoveAt doesn't shift entries not yet visited. Recipes that
            // are still locked stay queued for a later update.
            for (int x = recipesUnlockedByProgression.Count - 1; x >= 0; x--)
            {
                var recipe = recipesUnlockedByProgression[x];
                if (!recipesManager.IsUnlocked(recipe))
                {
                    continue;
                }

                recipesUnlockedByProgression.RemoveAt(x);

                // Recipes without a rarity go into the Common pool.
                var recipeRarity = recipe.RecipeRarity == Rarity.Unknown ? Rarity.Common : recipe.RecipeRarity;

                if (recipesByRarity.TryGetValue(recipeRarity, out var rarityData))
                {
                    // The recipe is removed from the other two lists of its pool before it is
                    // added as unlocked.
                    rarityData.unavailableRecipes.Remove(recipe);
                    rarityData.lockedAvailableRecipes.Remove(recipe);
                    rarityData.unlockedNotMaxedRecipes.Add(recipe);
                }
            }
        }

        /// <summary>
        /// Sorts the still-unavailable recipes: a maxed recipe leaves the pool, and any upgrade
        /// level above 0 makes a recipe unlocked. A level-0 recipe becomes locked-available when
        /// its products are reported unlocked; the rest wait.
        /// </summary>
        private static void UpdateUnavailableRecipes(RarityData rarityData, SushiRecipesManager recipesManager)
        {
            for (int x = rarityData.unavailableRecipes.Count - 1; x >= 0; x--)
            {
                var recipe = rarityData.unavailableRecipes[x];
                var upgradeLevel = recipesManager.GetRecipeUpgradeLevel(recipe.RecipeId);
                if (upgradeLevel == SushiRecipesManager.MAX_UPGRADE_LEVEL)
                {
                    rarityData.unavailableRecipes.RemoveAt(x);
                    continue;
                }

                if (upgradeLevel > 0)
                {
                    rarityData.unavailableRecipes.RemoveAt(x);
                    rarityData.unlockedNotMaxedRecipes.Add(recipe);
                }
                else if (recipesManager.AreRecipeProductsUnlocked(recipe))
                {
                    rarityData.unavailableRecipes.RemoveAt(x);
                    rarityData.lockedAvailableRecipes.Add(recipe);
                }
            }
        }

        /// <summary>
        /// A locked recipe that gained a level becomes unlocked, or leaves the pool if it reached
        /// MAX_UPGRADE_LEVEL.
        /// </summary>
        private static void UpdateLockedAvailableRecipes(RarityData rarityData, SushiRecipesManager recipesManager)
        {
            for (int x = rarityData.lockedAvailableRecipes.Count - 1; x >= 0; x--)
            {
                var recipe = rarityData.lockedAvailableRecipes[x];
                var upgradeLevel = recipesManager.GetRecipeUpgradeLevel(recipe.RecipeId);
                if (upgradeLevel == SushiRecipesManager.MAX_UPGRADE_LEVEL)
                {
                    rarityData.lockedAvailableRecipes.RemoveAt(x);
                    continue;
                }

                if (upgradeLevel > 0)
                {
                    rarityData.lockedAvailableRecipes.RemoveAt(x);
                    rarityData.unlockedNotMaxedRecipes.Add(recipe);
                }
            }
        }

        /// <summary>
        /// Removes recipes that reached MAX_UPGRADE_LEVEL; the rest stay.
        /// </summary>
        private static void UpdateUnlockedRecipes(RarityData rarityData, SushiRecipesManager recipesManager)
        {
            for (int x = rarityData.unlockedNotMaxedRecipes.Count - 1; x >= 0; x--)
            {
                var recipe = rarityData.unlockedNotMaxedRecipes[x];
                var upgradeLevel = recipesManager.GetRecipeUpgradeLevel(recipe.RecipeId);
                if (upgradeLevel != SushiRecipesManager.MAX_UPGRADE_LEVEL)
                {
                    continue;
                }

                rarityData.unlockedNotMaxedRecipes.RemoveAt(x);
            }
        }

        /// <summary>
        /// These lists are shared by every instance and cleared at each use, so the list returned
        /// by ComputeAllowedRarities is valid only until the next call.
        /// </summary>
        private static readonly List<LotteryEntry> lotteryEntriesCache = new List<LotteryEntry>();
        private static readonly List<Rarity> raritiesCache = new List<Rarity>();

        /// <summary>
        /// A candidate recipe with its relative draw weight; the default weight of 1 is the one
        /// used for unlocked recipes.
        /// </summary>
        private readonly struct LotteryEntry
        {
            public readonly SushiRecipe recipe;
            public readonly float weight;

            public LotteryEntry(SushiRecipe recipe, float weight = 1f)
            {
                this.recipe = recipe;
                this.weight = weight;
            }
        }

        /// <summary>
        /// Locked-available recipes get unlockWeight, and unlocked-not-maxed recipes get weight 1.
        /// For example, two locked recipes at 0.5 plus three unlocked ones total 4, so each locked
        /// recipe carries 0.5 of 4 and each unlocked one carries 1 of 4. The picked recipe is
        /// upgraded by one level.
        /// </summary>
        private static GachaResult RunNormal(RarityData rarityData, float unlockWeight)
        {
            lotteryEntriesCache.Clear();

            for (int x = 0; x < rarityData.lockedAvailableRecipes.Count; x++)
            {
                var recipe = rarityData.lockedAvailableRecipes[x];
                lotteryEntriesCache.Add(new LotteryEntry(recipe, unlockWeight));
            }

            for (int x = 0; x < rarityData.unlockedNotMaxedRecipes.Count; x++)
            {
                var recipe = rarityData.unlockedNotMaxedRecipes[x];
                lotteryEntriesCache.Add(new LotteryEntry(recipe));
            }

            if (lotteryEntriesCache.Count == 0)
            {
                return default;
            }

            var selectedItem = lotteryEntriesCache.RandomElementWeighted(x => x.weight);
            var selectedRecipe = selectedItem.recipe;
            var resultType = Upgrade(selectedRecipe, 1);

            return new GachaResult(resultType, selectedRecipe);
        }

        /// <summary>
        /// If the pool has no locked-available recipe, upgrades a random unlocked-not-maxed recipe
        /// by the configured GuaranteedPrizeUpgradeAmount. Otherwise it unlocks a random
        /// locked-available recipe with one level. Either way the result is flagged as using the
        /// guaranteed prize.
        /// </summary>
        private static GachaResult RunGuaranteedUnlock(RarityData rarityData)
        {
            IReadOnlyList<SushiRecipe> recipes = null;
            var upgradeAmount = 1;

            if (rarityData.AreAllRecipesUnlocked)
            {
                recipes = rarityData.unlockedNotMaxedRecipes;
                upgradeAmount = Game.Configurations.Sushi.Progression.Gacha.GuaranteedPrizeUpgradeAmount;
            }
            else
            {
                recipes = rarityData.lockedAvailableRecipes;
            }

            var selectedRecipe = recipes.RandomElement();

            // A null pick returns default without upgrading anything.
            if (selectedRecipe == null)
            {
                return default;
            }

            var type = Upgrade(selectedRecipe, upgradeAmount);

            return new GachaResult(type, selectedRecipe, true);
        }

        /// <summary>
        /// Reads the unlocked flag before the upgrade so the result can tell a first unlock from a
        /// further upgrade.
        /// </summary>
        private static GachaResultType Upgrade(SushiRecipe recipe, int upgradeAmount)
        {
            var wasUnlockedBeforeUpgrade = RecipesManager.IsUnlocked(recipe);
            RecipesManager.UpgradeRecipe(recipe.RecipeId, upgradeAmount, true);

            if (!wasUnlockedBeforeUpgrade)
            {
                return GachaResultType.Unlock;
            }

            return GachaResultType.Upgrade;
        }

        /// <summary>
        /// Uses the rarity's configured ChanceWeight, or 1 when the rarity has no config.
        /// </summary>
        private static float GetRarityWeight(Rarity rarity)
        {
            if (Game.Configurations.Sushi.Progression.TryGetRarityConfig(rarity, out var rarityConfig))
            {
                return rarityConfig.ChanceWeight;
            }

            return 1f;
        }

        private Rarity SelectRandomRecipeRarity(IReadOnlyList<Rarity> rarities)
        {
            return rarities.RandomElementWeighted(GetRarityWeight);
        }

        /// <summary>
        /// With guaranteedUnlock, it first offers only allowed rarities whose pools still have
        /// locked-available recipes (State.Other). Without the flag, or if none qualify, it offers
        /// allowed rarities that are not Maxed. If that is empty too, it offers the ruleset's
        /// excluded rarities that are not Maxed. The result may be empty.
        /// </summary>
        private IReadOnlyList<Rarity> ComputeAllowedRarities(Ruleset ruleset, bool guaranteedUnlock)
        {
            var rarities = raritiesCache;
            rarities.Clear();

            if (guaranteedUnlock)
            {
                // Add rarities that are not entirely unlocked yet.
                AddRaritiesWithState(rarities, ruleset.allowedRarities, RarityData.State.Other);
                if (rarities.Count > 0)
                {
                    return rarities;
                }
            }

            AddRaritiesWithState(rarities, ruleset.allowedRarities, RarityData.State.Unlocked);

            if (rarities.Count == 0)
            {
                AddRaritiesWithState(rarities, ruleset.excludedRarities, RarityData.State.Unlocked);
            }

            return rarities;
        }

        /// <summary>
        /// Adds each non-Unknown rarity whose pool state is at most maxState, relying on the enum
        /// order Other &lt; Unlocked &lt; Maxed; for example, maxState Unlocked accepts both Other
        /// and Unlocked.
        /// </summary>
        private void AddRaritiesWithState(List<Rarity> target, IReadOnlyList<Rarity> rarities, RarityData.State maxState)
        {
            for (int x = 0; x < rarities.Count; x++)
            {
                var rarity = rarities[x];
                if (rarity == Rarity.Unknown)
                {
                    continue;
                }

                var rarityData = recipesByRarity[rarity];
                if (rarityData.CurrentState <= maxState)
                {
                    target.Add(rarity);
                }
            }
        }

        private class Ruleset
        {
            public IReadOnlyList<Rarity> allowedRarities;
            public IReadOnlyList<Rarity> excludedRarities;
            public float unlockRecipeWeight;
        }

        /// <summary>
        /// One pool per rarity. recipes keeps the full initial set, and the three other lists track
        /// progress; maxed recipes are removed from all three.
        /// </summary>
        private class RarityData
        {
            public enum State
            {
                Other,
                Unlocked,
                Maxed
            }

            public readonly List<SushiRecipe> recipes;
            public readonly List<SushiRecipe> lockedAvailableRecipes = new List<SushiRecipe>();
            public readonly List<SushiRecipe> unlockedNotMaxedRecipes = new List<SushiRecipe>();
            public readonly List<SushiRecipe> unavailableRecipes = new List<SushiRecipe>();

            public bool AreAllRecipesMaxed => unlockedNotMaxedRecipes.Count == 0;

            public bool AreAllRecipesUnlocked => lockedAvailableRecipes.Count == 0;

            /// <summary>
            /// Other while any recipe is locked-available; Unlocked when none is but some unlocked
            /// recipe isn't maxed; Maxed otherwise. Recipes still in unavailableRecipes don't
            /// affect the state, so a pool holding only unavailable recipes reads as Maxed.
            /// </summary>
            public State CurrentState
            {
                get
                {
                    if (AreAllRecipesUnlocked)
                    {
                        if (AreAllRecipesMaxed)
                        {
                            return State.Maxed;
                        }
                        else
                        {
                            return State.Unlocked;
                        }
                    }

                    return State.Other;
                }
            }

            public RarityData(IEnumerable<SushiRecipe> rarityRecipes)
            {
                recipes = new List<SushiRecipe>(rarityRecipes);
                unavailableRecipes.AddRange(recipes);
            }
        }
    }
}
