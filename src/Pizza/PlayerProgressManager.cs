/*
 * Drives player progression from pizza service events. A rise in prestige level runs a coroutine
 * that offers ingredient and perk choices, waits for both picks, then unlocks the level's recipe.
 * Category tier changes and completed challenge quests grant configured rewards that unlock
 * diplomas and perks, and completing every category also opens the end-game window. Unlocked
 * diploma ids are persisted through the nested save pack and mirrored onto registered diploma
 * objects; Deinitialize reverses Initialize and clears that state.
 */
namespace Pizza
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using CS.GUI;
    using Baking.GUI.PhoneUI;
    using global::Configuration;
    
    public class PlayerProgressManager : ISaveable
    {
        /// <summary>
        /// Raised with the new level, the ingredient ids on offer and the perk ids on offer; the
        /// unlock coroutine resumes only after PickIngredientsToUnlock and PickPerkToUnlock have
        /// both been called.
        /// </summary>
        public event Action<PrestigeLevelInfo, List<int>, List<int>> Unlocking;

        /// <summary>
        /// Persisted diploma ids; the save pack holds this same list.
        /// </summary>
        private List<int> unlockedDiplomas = new List<int>();
        
        /// <summary>
        /// Diploma scene objects registered at runtime, kept so they can be shown or hidden when
        /// ids change.
        /// </summary>
        private List<ProgressDiploma> diplomas = new List<ProgressDiploma>();

        private bool ingredientsPicked;
        private bool perkPicked;
        public event Action<int> DiplomaUnlocked;

        public bool SaveInDefaultSave => false;
        public int SavePriority => 1;
        
        public void Initialize()
        {
            var pizzaService = Game.Services.GetService<PizzaService>();
            
            pizzaService.PlayerStats.PrestigeLevelChanged += PlayerStats_PrestigeLevelChanged;
            pizzaService.QuestsManager.QuestCompleted += QuestsManager_QuestCompleted;
            pizzaService.QuestsManager.QuestCategoryTierChanged += QuestsManager_QuestCategoryTierChanged;

            Game.SaveLoadManager.RegisterToSave(this);
        }

        public void Deinitialize()
        {
            var pizzaService = Game.Services.GetService<PizzaService>();

            pizzaService.PlayerStats.PrestigeLevelChanged -= PlayerStats_PrestigeLevelChanged;
            pizzaService.QuestsManager.QuestCompleted -= QuestsManager_QuestCompleted;
            pizzaService.QuestsManager.QuestCategoryTierChanged -= QuestsManager_QuestCategoryTierChanged;
            
            Game.SaveLoadManager.UnregisterFromSave(this);

            ingredientsPicked = false;
            perkPicked = false;

            diplomas?.Clear();
            unlockedDiplomas?.Clear();
        }

        public ISavePack SaveYourself()
        {
            return new PlayerProgressManagerSave().Set(this);
        }

        private void PlayerStats_PrestigeLevelChanged(PrestigeLevelInfo newLevel)
        {
            Game.Coroutines.StartCoroutine(UnlockingPrestigeLevelCoroutine(newLevel));
        }

        public void PickIngredientsToUnlock(List<int> pickedIngredients)
        {
            PizzaProductsManager.Me.UnlockProductsButSetNotUsable(pickedIngredients, false);

            // Marks the ingredient choice as made, which releases the first wait loop in the
            // unlock coroutine.
            ingredientsPicked = true;
        }

        public void PickPerkToUnlock(int pickedPerkID)
        {
            // The perk is recorded and unlocked only if it is found and still locked, but the pick
            // is marked done either way, so the coroutine never stays waiting.
            if(SkillSystem.TryGetPerkStatic<BasicPerk>(pickedPerkID, out var perk) && !perk.IsUnlock)
            {                
                LanleTix.TemporalSingleton<SkillSystem>.Me?.SaveBoughtPerkID(perk.ID);
                perk.Unlock();
            }
            
            perkPicked = true;
        }

        private IEnumerator UnlockingPrestigeLevelCoroutine(PrestigeLevelInfo newLevel)
        {
            // Cleared first so picks made for an earlier level cannot release this one.
            ingredientsPicked = false;
            perkPicked = false;

            var recipe = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(newLevel.RecipeTypeToUnlock, newLevel.RecipeIdToUnlock);

            var recipeIngredients = new List<int>();
            
            // With no recipe found, no ingredients are excluded from the offer.
            if (recipe != null)
            {
                recipeIngredients = recipe.GetIngredients().Keys.ToList();
            }
            
            // Candidates are ordered by ascending priority value, skip the recipe's own
            // ingredients and products already unlocked, and are cut to IngredientsToPickFrom.
            // Example: priorities {10:1, 11:2, 12:3}, 11 already unlocked and 2 to pick gives an
            // offer of 10 and 12. The query runs when ToList is called below.
            var quantity = Game.Configurations.Pizza.Progress.IngredientsUnlockPriority
                .OrderBy(p => p.Value)
                .Where(p => !recipeIngredients.Contains(p.Key) && !LanleTix.TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(p.Key))
                .Take(newLevel.IngredientsToPickFrom)
                .Select(p => p.Key);

            var availablePerks = PizzaSkillSystem.Me.GetAvailablePerks()
                .Where(p => !p.IsUnlock && !PizzaSkillSystem.Me.IsSuperPerk(p))
                .Select(p => p.ID).ToList();
            
            // A non-empty constant list narrows the offer to those perks that are also available
            // and still locked.
            if(newLevel.ConstantPerksToUnlock != null && newLevel.ConstantPerksToUnlock.Count > 0)
                availablePerks.RemoveAll(p => !newLevel.ConstantPerksToUnlock.Contains(p));

            Unlocking?.Invoke(newLevel, quantity.ToList(), availablePerks);

            // Each loop waits one frame at a time; the flags are set independently, so the picks
            // can arrive in either order.
            while (!ingredientsPicked)
            {
                yield return null;
            }

            while (!perkPicked)
            {
                yield return null;
            }

            Game.Services.GetService<PizzaService>().RecipesManager.UnlockRecipe(newLevel.RecipeTypeToUnlock, newLevel.RecipeIdToUnlock, true);
        }
        
        private void QuestsManager_QuestCategoryTierChanged(PizzaQuestCategory category, int newTier)
        {            
            ConsumeReward(Game.Configurations.Pizza.Quests.GetQuestCategoryReward(category, newTier));
        }

        private void QuestsManager_QuestCompleted(PizzaQuest quest)
        {
            // Only challenge quests grant a reward here, and that reward is the category's tier-4
            // entry.
            if (quest.Challenge)
            {
                ConsumeReward(Game.Configurations.Pizza.Quests.GetQuestCategoryReward(quest.Category, 4));

                if (Game.Services.GetService<PizzaService>().QuestsManager.IsAllCategoriesCompleted())
                {
                    // The all-categories reward is granted on top of the tier-4 reward.
                    ConsumeReward(Game.Configurations.Pizza.Quests.Constants.AllCategoriesCompletedReward);
                    Game.Coroutines.StartCoroutine(EndGameRoutine());
                }
            }
        }

        private void ConsumeReward(QuestCategoryReward reward)
        {
            // A null reward, for example one with no configuration for that tier, grants nothing.
            if (reward != null)
            {
                UnlockDiploma(reward.DiplomaIdToUnlock, reward.DiplomaIdToHide);
                LanleTix.TemporalSingleton<SkillSystem>.Me.SaveBoughtPerkID(reward.PerkId);

                if(SkillSystem.TryGetPerkStatic<BasicPerk>(reward.PerkId, out var perk) && !perk.IsUnlock)
                {
                    perk.Unlock();
                }
            }
        }

        private IEnumerator EndGameRoutine()
        {
            // Waits until no generic window is open and the phone is closed, so the end screen
            // does not open over them.
            while (GUIGenericWindow.AnyWindowActive || PhoneController.Me.Active)
                yield return null;

            // Passing true includes inactive children, so the window is found even while its
            // object is disabled.
            GUIKitchen.Me.GetComponentInChildren<GameEndUI>(true)?.OpenWindow();
        }

        public void RegisterDiploma(ProgressDiploma diploma)
        {
            if (!diplomas.Contains(diploma))
            {
                diplomas.Add(diploma);
            }

            // Runs on every registration, so an object that registers after a load still matches
            // the stored state.
            diploma.SetUnlocked(IsDiplomaUnlocked(diploma.Id));
        }

        private bool IsDiplomaUnlocked(int diplomaId)
        {
            return unlockedDiplomas.Contains(diplomaId);
        }

        /// <summary>
        /// Adds the unlock id once, drops the hidden id from the persisted list, toggles any
        /// matching registered objects and raises DiplomaUnlocked with the unlocked id.
        /// </summary>
        private void UnlockDiploma(int diplomaIdToUnlock, int diplomaIdToHide)
        {
            if (!unlockedDiplomas.Contains(diplomaIdToUnlock))
            {
                unlockedDiplomas.Add(diplomaIdToUnlock);
            }
            unlockedDiplomas.Remove(diplomaIdToHide);

            var diplomaToUnlock = diplomas.FirstOrDefault(d => d.Id == diplomaIdToUnlock);

            if(diplomaToUnlock != null)
                diplomaToUnlock.SetUnlocked(true);
            
            var diplomaToHide = diplomas.FirstOrDefault(d => d.Id == diplomaIdToHide);

            if (diplomaToHide != null)
                diplomaToHide.SetUnlocked(false);


            DiplomaUnlocked?.Invoke(diplomaIdToUnlock);
        }

        private void SetFromSave(List<int> unlockedDiplomas)
        {
            // Adopts the loaded list itself, then reapplies each id, passing -1 as the diploma to
            // hide, so registered objects are shown; DiplomaUnlocked fires for each id.
            this.unlockedDiplomas = unlockedDiplomas;

            foreach (var unlockedDiploma in unlockedDiplomas)
            {
                UnlockDiploma(unlockedDiploma, -1);
            }
        }

        public class PlayerProgressManagerSave : ISavePack
        {
            public List<int> unlockedDiplomas = new List<int>();

            public void AfterLoad()
            {
                // Loaded ids are pushed only when the PizzaService and its Progress both exist.
                if (Game.Services.TryGetService<PizzaService>(out var service))
                {
                    service.Progress?.SetFromSave(unlockedDiplomas);
                }
            }

            public void BeforeSave()
            { }

            public bool BinaryData(out int id, out byte[] data)
            {
                // There is no binary payload: this returns false and leaves data null.
                id = int.MinValue;
                data = null;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            { }

            public ISavePack Set(PlayerProgressManager ordersManager)
            {
                unlockedDiplomas = ordersManager.unlockedDiplomas;
                return this;
            }
        }
    }
}
