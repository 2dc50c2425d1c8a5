/*
 * Keeps the unlock state for each mutant type and the scene's mutant spawn and destination points.
 * It also passes day-end and environment events on to ShelterMutantSpawnersManager. Init
 * subscribes to day, environment and recipe events, splits the scene points into walking and
 * flying lists, and starts a coroutine that seeds the unlock table and replays every known recipe
 * through OnRecipeUnlocked. A type becomes unlocked when a recipe needs that mutant's meat, or
 * from the start in sandbox mode. The table is saved through ShelterMutantsManagerSave, whose
 * AfterLoad replaces it via LoadSavedData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using UnityEngine;
using LanleTix;

namespace Shelter.Mutants
{
    public class ShelterMutantsManager : TemporalSingleton<ShelterMutantsManager>, ISaveable
    {
        /// <summary>
        /// Raised for each needed mutant-meat product of an unlocked recipe, even when that type
        /// was already unlocked, so listeners can receive repeats.
        /// </summary>
        public event System.Action<MutantType> MutantUnlocked;
        
        List<MutantDestPoint> walkingDestPoints;
        List<MutantDestPoint> flyingDestPoints;

        List<MutantSpawnPoint> walkingSpawnPoints;
        List<MutantSpawnPoint> flyingSpawnPoints;

        /// <summary>
        /// Maps each mutant type to its unlock flag. IsMutantUnlocked treats a missing key as
        /// locked.
        /// </summary>
        Dictionary<MutantType, bool> unlockedMutants = new Dictionary<MutantType, bool>();
        public IReadOnlyDictionary<MutantType, bool> UnlockedMutants => unlockedMutants;

        protected override void Init()
        {
            Game.SaveLoadManager.RegisterToSave(this);
            
            // Removing each handler before adding it keeps a repeated Init from subscribing it
            // twice.
            Game.CurrentShelterGameService.DayFlow.DayEnded -= DayFlowOnDayEnded;
            Game.CurrentShelterGameService.DayFlow.DayEnded += DayFlowOnDayEnded;

            Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged -= OnChangeEnvironment;
            Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged += OnChangeEnvironment;

            TemporalSingleton<RecipesManager>.Me.RecipeUnlocked -= OnRecipeUnlocked;
            TemporalSingleton<RecipesManager>.Me.RecipeUnlocked += OnRecipeUnlocked;

            // Spawn points are removed from the destination lists, so the two sets never overlap.
            // Each set is then split by forFlyingMutants.
            var destPoints = Object.FindObjectsOfType<MutantDestPoint>().Where(point => !(point is MutantSpawnPoint)).ToList();
            walkingDestPoints = destPoints.Where(point => !point.forFlyingMutants).ToList();
            flyingDestPoints = destPoints.Where(point => point.forFlyingMutants).ToList();

            walkingSpawnPoints = Object.FindObjectsOfType<MutantSpawnPoint>().Where(point => !point.forFlyingMutants).ToList();
            flyingSpawnPoints = Object.FindObjectsOfType<MutantSpawnPoint>().Where(point => point.forFlyingMutants).ToList();
            StartCoroutine(DelayLoadingData());
        }

        IEnumerator DelayLoadingData()
        {
            // The coroutine runs synchronously up to its first yield, so the table is seeded
            // during Init, and a table that is already filled is kept. Each configured type starts
            // unlocked in sandbox mode and locked otherwise.
            if (unlockedMutants == null || unlockedMutants.Count == 0)
            {
                unlockedMutants = new Dictionary<MutantType, bool>();
                foreach (var mutant in Game.Configurations.Shelter.Mutants.MutantTypes)
                {
                    
                    var state = Singleton<GameManager>.Me.IsSandboxMode;
                    unlockedMutants.Add(mutant.mutantType, state);
                }
            }

            // Keeps waiting while the recipe manager has no known recipes. It then replays each
            // known recipe, so every type whose meat those recipes need is unlocked.
            yield return new WaitUntil(() => TemporalSingleton<RecipesManager>.Me.knownRecipes.Count > 0);
            foreach (var recipe in TemporalSingleton<RecipesManager>.Me.knownRecipes)
            {
                OnRecipeUnlocked(recipe.ID);
            }
        }

        protected override void OnSingletonDestroy()
        {
            // Unsubscribes only from sources that still exist, then unregisters from saving and
            // empties the table.
            if (Game.CurrentShelterGameService != null && Game.CurrentShelterGameService.DayFlow != null)
            {
                Game.CurrentShelterGameService.DayFlow.DayEnded -= DayFlowOnDayEnded;
            }

            if (Game.CurrentShelterGameService != null)
            {
                Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged -= OnChangeEnvironment;
            }

            if (TemporalSingleton<RecipesManager>.Me != null)
            {
                TemporalSingleton<RecipesManager>.Me.RecipeUnlocked -= OnRecipeUnlocked;
            }
            Game.SaveLoadManager.UnregisterFromSave(this);
            unlockedMutants.Clear();
            base.OnSingletonDestroy();
        }

        public bool IsMutantUnlocked(MutantType mutantType)
        {
            return unlockedMutants.TryGetValue(mutantType, out var isUnlocked) && isUnlocked;
        }
        
        /// <summary>
        /// Returns the cached list itself, so callers share it with the manager.
        /// </summary>
        public List<MutantDestPoint> GetDestPoints(bool forFlyingMutants)
        {
            return forFlyingMutants
                ? flyingDestPoints
                : walkingDestPoints;
        }

        public List<MutantSpawnPoint> GetSpawnPoints(bool forFlyingMutants)
        {
            return forFlyingMutants
                ? flyingSpawnPoints
                : walkingSpawnPoints;
        }

        /// <summary>
        /// Scans the chosen list in order. A tie keeps the earlier point because the comparison is
        /// strict, and an empty list returns null.
        /// </summary>
        public MutantSpawnPoint GetClosestSpawnPoint(Vector3 position, bool forFlyingMutants = false)
        {
            MutantSpawnPoint closest = null;
            var smallestDistance = float.MaxValue;
            foreach (var spawnPoint in GetSpawnPoints(forFlyingMutants))
            {
                var distance = Vector3.Distance(spawnPoint.Position, position);
                if (distance < smallestDistance)
                {
                    smallestDistance = distance;
                    closest = spawnPoint;
                }
            }
            return closest;
        }

        public void ResolveMutantsCollision(Mutant first, Mutant second)
        {
            // A pair where either mutant is already halted against the other is left as it is.
            if ((first.HaltedDueToCollisionWithMutant && first.collidedMutant == second) ||
                (second.HaltedDueToCollisionWithMutant && second.collidedMutant == first))
                return;
            
            // A coin flip picks which one halts when neither is halted: a roll below 0.5 halts
            // second against first, otherwise first halts against second. If only one of them is
            // halted, against a third mutant, nothing changes.
            if (!first.HaltedDueToCollisionWithMutant && !second.HaltedDueToCollisionWithMutant)
            {
                var random = Random.Range(0f, 1f);
                (random < 0.5f ? second : first)
                    .HaltDueToCollision(random < 0.5f ? first : second);
                return;
            }
        }

        private void OnRecipeUnlocked(int recipeID)
        {
            foreach (var reqProduct in TemporalSingleton<RecipesManager>.Me
                .GetRecipeTemplate(recipeID)
                .GetRecipeNeededProducts(true))
            {
                // Finds the configured mutant meat whose ID matches the needed product. Products
                // that are not mutant meats are skipped.
                var isMutantMeat = Game.Configurations.Shelter.Products
                    .MutantsMeats
                    .FirstOrDefault(x => x.ID == reqProduct);

                if (isMutantMeat != null)
                {
                    // Sets the type to unlocked, adding the key if the type was not already in the
                    // table.
                    if (unlockedMutants.Keys.Contains(isMutantMeat.mutantType))
                    {
                        unlockedMutants[isMutantMeat.mutantType] = true;
                    }
                    else
                    {
                        unlockedMutants.Add(isMutantMeat.mutantType, true);
                    }
                    MutantUnlocked?.Invoke(isMutantMeat.mutantType);
                }
            }
        }

        private void OnChangeEnvironment(EnvironmentScene.EnvironmentSceneType enviroType)
        {
            // Entering the Indoor scene clears dead mutants through the spawners manager. Other
            // scenes do nothing here.
            if (enviroType == EnvironmentScene.EnvironmentSceneType.Indoor)
            {
                TemporalSingleton<ShelterMutantSpawnersManager>.Me.ClearDeadMonsters();
            }
        }

        public void ReportBackToSpawnPoint(MutantType mutantType)
        {
            TemporalSingleton<ShelterMutantSpawnersManager>.Me.BackToSpawnPoint(mutantType);
        }
        
        private void DayFlowOnDayEnded()
        {
            TemporalSingleton<ShelterMutantSpawnersManager>.Me.MutantPopulationChangeOnDayEnd();
        }

        #region Saving

        /// <summary>
        /// Getter-only and never assigned here, so they read as false and 0.
        /// </summary>
        public bool SaveInDefaultSave { get; }
        public int SavePriority { get; }
        
        public ISavePack SaveYourself()
        {
            return new ShelterMutantsManagerSave().Set(this);
        }

        public void LoadSavedData(Dictionary<MutantType, bool> unlockedMutants)
        {
            // Copies the given dictionary, so later changes to the caller's dictionary do not
            // reach the manager. It also replaces anything DelayLoadingData seeded.
            this.unlockedMutants = new Dictionary<MutantType, bool>(unlockedMutants);
        }

        #endregion
    }
}
