/*
 * Tracks the player's experience, level, perk points, gacha points, mastery belt and
 * guaranteed-prize progress, and registers itself with the save manager. Experience flows from
 * GrantDishExp through the perk modifier into AddExp. CheckLevelUp and OnLevelUp then call each
 * other to grant as many levels as the accumulated experience covers, applying each level's
 * configured rewards and raising events. Gacha plays spend points and move the guaranteed-prize
 * counter. UnlockMissingProgressionItems replays the unlocks for levels already reached.
 * Initialize must run before gacha calls, because it creates the lottery.
 */
using System;
using Initialization;
using Newtonsoft.Json;
using Sushi.Configuration;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiPlayerStats : IInitializable, ISaveable
    {
        public const int START_LEVEL = 0;

        public event Action<FishSupplier> SupplierUnlocked;

        public event Action PerkPointsChanged;
        public event Action<int> LevelGained;
        public event Action GachaPlayed;
        public event Action<MasteryBelt> BeltAwarded;

        public int TotalExp { get; private set; }
        public int AccumulatedExp { get; private set; }
        public int CurrentLevel { get; private set; }
        public int GachaPoints { get; set; }
        public int GuaranteedPrizeAccumulatedCoins { get; set; }

        /// <summary>
        /// Example: a configured requirement of 1000 with a perk decrease of 0.2 gives round(1000 ×
        /// 0.8) = 800.
        /// </summary>
        public int GuaranteedPrizeCoinsRequirement
        {
            get
            {
                if (SkillSystem.TryGetPerkUnlockedStatic<LuckyPulls>(out LuckyPulls perk))
                    return Mathf.RoundToInt(GuaranteedPrizeCoinsRequirementPure * (1f - perk.GuaranteedPrizeRequiredCoinsPercentageDecrease));
                return GuaranteedPrizeCoinsRequirementPure;
            }
        }

        public float GuaranteedPrizeProgress
        {
            // Fraction of the current requirement collected so far. It can exceed 1 when
            // accumulated coins pass the requirement.
            get { return (float)GuaranteedPrizeAccumulatedCoins / GuaranteedPrizeCoinsRequirement; }
            set
            {
                // Clamped to 0..1, then converted back to coins, using the requirement as reduced
                // by the perk, if any.
                value = Mathf.Clamp01(value);
                GuaranteedPrizeAccumulatedCoins = Mathf.RoundToInt(GuaranteedPrizeCoinsRequirement * value);
            }
        }

        public int PerkPoints { get; private set; }
        public MasteryBelt AchievedBelt { get; private set; }
        public bool Initialized { get; private set; }

        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;
        private SushiProgressionConfiguration ProgressionConfig => Game.Configurations.Sushi.Progression;
        private int GuaranteedPrizeCoinsRequirementPure => Game.Configurations.Sushi.Progression.Gacha.GuaranteedPrizeCoinsRequirement;
        private GachaLottery gachaLottery;

        /// <summary>
        /// Resets every stat except TotalExp, which keeps its current value. Registering with the
        /// save manager before the reset lets later loads overwrite these defaults through
        /// SetDataFromSave.
        /// </summary>
        public void Initialize(Action initialized)
        {
            this.AssertNotInitialized();
            Game.SaveLoadManager.RegisterToSave(this);

            AccumulatedExp = 0;
            CurrentLevel = START_LEVEL;
            GachaPoints = 0;
            PerkPoints = 0;
            GuaranteedPrizeAccumulatedCoins = 0;
            AchievedBelt = MasteryBelt.None;
            gachaLottery = new GachaLottery();
            Initialized = true;

            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            this.AssertInitialized();
            Game.SaveLoadManager.UnregisterFromSave(this);
            gachaLottery = null;
            Initialized = false;
        }

        public ISavePack SaveYourself()
        {
            return new SushiPlayerStatsSave().Set(this);
        }

        /// <summary>
        /// Copies the save fields directly; no events are raised and no level-up check runs.
        /// </summary>
        public void SetDataFromSave(SushiPlayerStatsSave saveData)
        {
            CurrentLevel = saveData.currentLevel;
            TotalExp = saveData.totalExp;
            AccumulatedExp = saveData.accumulatedExp;
            AchievedBelt = saveData.achievedMastery;
            GachaPoints = saveData.gachaPoints;
            GuaranteedPrizeAccumulatedCoins = saveData.guaranteedPrizeProgress;
            PerkPoints = saveData.perkPoints;
        }

        public void AddPerkPoints(int perkPointsToAdd)
        {
            // In sandbox mode, perk points never change and PerkPointsChanged is not raised.
            if (GameManager.Me.IsSandboxMode)
                return;

            PerkPoints += perkPointsToAdd;

            PerkPointsChanged?.Invoke();
        }

        public void SubtractPerkPoints(int perkPointsToSubtract)
        {
            if (GameManager.Me.IsSandboxMode)
                return;

            PerkPoints -= perkPointsToSubtract;

            PerkPointsChanged?.Invoke();
        }

        public void GrantDishExp(int dishBaseXp)
        {
            if (GameManager.Me.IsSandboxMode)
                return;

            // The perk bonus is applied here, before AddExp, so AddExp itself adds the amount
            // unchanged.
            AddExp(ModifyExpByPerk(dishBaseXp));
        }

        public int ModifyExpByPerk(int amount)
        {
            if (SkillSystem.TryGetPerkUnlockedStatic<FastLearner>(out FastLearner perk))
            {
                // Example: 50 base exp with a 0.1 bonus adds round(5) = 5, for 55.
                amount += Mathf.RoundToInt(perk.EarningExperiencePercentageAddition * amount);
            }

            return amount;
        }

        public void AddExp(int amount)
        {
            if (GameManager.Me.IsSandboxMode)
                return;

            // AccumulatedExp is progress toward the next level and is reduced on level-up;
            // TotalExp keeps growing.
            AccumulatedExp += amount;
            TotalExp += amount;

            CheckLevelUp();
        }
        /// <summary>
        /// Stops when the configuration has no requirement for the next level, so experience keeps
        /// accumulating at the top level.
        /// </summary>
        private void CheckLevelUp()
        {
            if (!TryGetRequiredExpForNextLevel(out int requiredExp))
                return;

            // Example: with 250 accumulated and requirements of 100 and then 120, two levels are
            // gained, leaving 30.
            if (requiredExp <= AccumulatedExp)
            {
                AccumulatedExp -= requiredExp;
                OnLevelUp();
            }
        }

        public bool TryGetRequiredExpForNextLevel(out int requiredExp)
        {
            return Game.Configurations.Sushi.Progression.TryGetRequiredExpForNext(CurrentLevel, out requiredExp);
        }

        /// <summary>
        /// CurrentLevel is incremented before rewards are looked up, so the rewards used are those
        /// configured for the new level.
        /// </summary>
        public void OnLevelUp()
        {
            CurrentLevel++;
            if (ProgressionConfig.TryGetRewards(CurrentLevel, out LevelUpRewards rewards))
            {
                ApplyRewards(rewards);
            }

            LevelGained?.Invoke(CurrentLevel);

            // Re-checks, so that a single large experience grant can pass several levels.
            CheckLevelUp();
        }

        private void ApplyRewards(LevelUpRewards rewards)
        {
            AddPerkPoints(rewards.PerkPoints);

            // Each configured gacha point is multiplied by 5; a reward of 3 gives 15.
            int gachaMultiplier = 5;
            GachaPoints += rewards.GachaPoints * gachaMultiplier;

            // Belts only ever move upward; an equal or lower belt in the rewards is ignored.
            if (rewards.AwardedBelt > AchievedBelt)
            {
                AchievedBelt = rewards.AwardedBelt;
                BeltAwarded?.Invoke(rewards.AwardedBelt);
            }

            // A supplier that resolves has its products unlocked before SupplierUnlocked is
            // raised.
            if (ProgressionConfig.TryGetSupplier(rewards.UnlockedSupplierId, out FishSupplier supplier))
            {
                TemporalSingleton<ProductsManager>.Me.UnlockProducts(supplier.UnlockedProductIds, false);
                SupplierUnlocked?.Invoke(supplier);
            }

            TemporalSingleton<ProductsManager>.Me.UnlockProducts(rewards.UnlockedAdditionalProducts, false);

            // Ids that the recipe configuration does not know are skipped.
            foreach (int recipeId in rewards.UnlockedRecipes)
            {
                if (Game.Configurations.Sushi.Recipes.TryGetSushiRecipe(recipeId, out SushiRecipe recipe))
                {
                    Game.CurrentSushiGameService.Recipes.UnlockRecipeAndIngredients(recipe);
                }
            }
        }

        public bool IsSupplierUnlocked(FishSupplier supplier)
        {
            return IsSupplierUnlocked(supplier.Id);
        }

        /// <summary>
        /// A supplier counts as unlocked once the achieved belt reaches the belt configured for it.
        /// Unknown suppliers are never unlocked.
        /// </summary>
        public bool IsSupplierUnlocked(int supplierId)
        {
            if (ProgressionConfig.TryGetBeltBySupplier(supplierId, out MasteryBelt belt))
                return AchievedBelt >= belt;
            else
                return false;
        }

        public bool CanPlayGacha()
        {
            return gachaLottery.CanRun();
        }

        public GachaResult PlayGacha(int ruleset, int cost)
        {
            // A negative cost or too few points returns a new GachaResult without running the
            // lottery and without raising GachaPlayed.
            if (cost < 0 || GachaPoints < cost)
            {
                return new GachaResult();
            }

            int guaranteedPrizeCost = GuaranteedPrizeCoinsRequirement;
            // The prize is offered once the accumulated coins reach the requirement, which may be
            // reduced by the perk.
            bool guaranteedPrize = GuaranteedPrizeAccumulatedCoins >= guaranteedPrizeCost;
            GachaResult result = gachaLottery.Run(ruleset, guaranteedPrize);

            // A None result costs no points and leaves the guaranteed-prize counter untouched.
            if (result.Type != GachaResultType.None)
            {
                GachaPoints -= cost;

                if (result.UsedGuaranteedPrize)
                {
                    // Using the prize subtracts the whole requirement, so coins above it carry
                    // over.
                    GuaranteedPrizeAccumulatedCoins -= guaranteedPrizeCost;
                }
                else if (result.Type == GachaResultType.Upgrade)
                {
                    // Only Upgrade results that were not the guaranteed prize add to the counter,
                    // and they add the cost paid.
                    GuaranteedPrizeAccumulatedCoins += cost;
                }
            }

            // Raised for every play that reached the lottery, including plays that returned None.
            GachaPlayed?.Invoke();
            return result;
        }

        /// <summary>
        /// Walks every level from 0 to the current one and re-applies its unlocks, for example
        /// after loading a save. Perk and gacha points are not granted again.
        /// </summary>
        public void UnlockMissingProgressionItems()
        {
            for (int level = 0; level <= CurrentLevel; level++)
            {
                if (ProgressionConfig.TryGetRewards(level, out LevelUpRewards rewards))
                {
                    UnlockMissingProgressionItems(rewards);
                }
            }
        }

        /// <summary>
        /// Unlike ApplyRewards, this does not raise SupplierUnlocked. It unlocks only recipes that
        /// are still locked, passing both flags as true.
        /// </summary>
        private void UnlockMissingProgressionItems(LevelUpRewards rewards)
        {
            if (rewards.AwardedBelt > AchievedBelt)
            {
                AchievedBelt = rewards.AwardedBelt;
                BeltAwarded?.Invoke(rewards.AwardedBelt);
            }

            TemporalSingleton<ProductsManager>.Me.UnlockProducts(rewards.UnlockedAdditionalProducts, false);

            if (ProgressionConfig.TryGetSupplier(rewards.UnlockedSupplierId, out FishSupplier supplier))
            {
                TemporalSingleton<ProductsManager>.Me.UnlockProducts(supplier.UnlockedProductIds, false);
            }

            SushiRecipesManager recipes = Game.CurrentSushiGameService.Recipes;
            Sushi.Configuration.SushiRecipesConfiguration recipesConfiguration = Game.Configurations.Sushi.Recipes;
            foreach (int recipeId in rewards.UnlockedRecipes)
            {
                if (recipesConfiguration.TryGetSushiRecipe(recipeId, out SushiRecipe recipe) && recipes.IsUnlocked(recipe) == false)
                {
                    recipes.UnlockRecipe(recipe.RecipeId, true, true);
                }
            }
        }
    }
}
