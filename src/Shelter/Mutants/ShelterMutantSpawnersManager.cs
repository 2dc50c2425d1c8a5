/*
 * Runs the shelter's mutant population: each mutant type has a count on the scene (mutantsSpawned)
 * and a reserve that can still be spawned (mutantsAvailableInSpawners), and their sum is the
 * population that decides the type's threshold band. Init fills both maps from configuration and
 * starts two coroutines. One spawns a weighted random type at a free spawn point every
 * TimeBetweenSpawnAttempts seconds; the other grows reserves on simulation ticks. A lure swaps the
 * spawning chain for one that spawns only the lured type and stops growth until the lure ends.
 * Day-end changes, kills and save/load all adjust the same two maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Shelter;
using Shelter.GUI;
using Shelter.Requirements;
using UnityEngine;
using LanleTix;
using Random = UnityEngine.Random;

namespace Shelter.Mutants
{
    /// <summary>
    /// Implements ISaveable, so SaveYourself and LoadSavedData carry the population and scene
    /// counts across saves.
    /// </summary>
    public class ShelterMutantSpawnersManager : TemporalSingleton<ShelterMutantSpawnersManager>, ISaveable
    {
        /// <summary>
        /// Handed to every mutant this class instantiates, by both the normal and the lure spawn
        /// paths.
        /// </summary>
        [SerializeField] Terrain movementTerrain;

        /// <summary>
        /// Raised at most once per growth pass or day-end pass, and only when at least one type's
        /// population went up.
        /// </summary>
        public event Action MutantsPopulationIncreased;

        /// <summary>
        /// Bands come from the configured bottom thresholds; Black is also the fallback when the
        /// population sits below every configured bottom.
        /// </summary>
        public enum PopulationThreshold
        {
            Black,
            Red,
            Yellow,
            Green
        }

        //Dictionary containing amount of given type of mutant spawned
        Dictionary<MutantType, int> mutantsSpawned = new Dictionary<MutantType, int>();
        //Dictionary containing amount of given type of mutant that can be spawned
        Dictionary<MutantType, int> mutantsAvailableInSpawners = new Dictionary<MutantType, int>();

        //List with every mutant currently alive
        List<Mutant> currentSpawned = new List<Mutant>();
        /// <summary>
        /// Filled lazily from the scene by HandlePeriodicalMutantsSpawn, and reused by the lure
        /// path and by loading.
        /// </summary>
        List<MutantSpawnPoint> mutantSpawnPoints = new List<MutantSpawnPoint>();
        List<Coroutine> spawningCoroutines = new List<Coroutine>();

        /// <summary>
        /// Per type, the simulation time gathered toward the next reserve increase; a kill of that
        /// type resets it to zero.
        /// </summary>
        Dictionary<MutantType, float> timesSinceLastPopulationsGrowth = new Dictionary<MutantType, float>();
        /// <summary>
        /// Seconds between successive mutants restored by SpawnLoadedMutants.
        /// </summary>
        private const float DELAY_BETWEEN_SPAWNS_AFTER_LOAD = 0.1f;

        /// <summary>
        /// Shared by the periodic and lure spawn chains, so a swap between them keeps the spacing
        /// between attempts.
        /// </summary>
        float timeOfLastSpawn;
        /// <summary>
        /// Always holds the newest link of whichever spawn chain is running, which is what lets
        /// StopCoroutine halt the whole chain.
        /// </summary>
        Coroutine currentSpawningCoroutine;
        Coroutine currentPopulationControlCoroutine;

        /// <summary>
        /// The cap counts only mutants on the scene; reserves do not count toward it.
        /// </summary>
        bool IsMaximumMutantsOnScene => MutantsInGame >= Game.Configurations.Shelter.Mutants.MaxAmountOfSpawnedMutants;
        /// <summary>
        /// Sums every type's scene count, so e.g. 2 ghouls and 3 vultures give 5.
        /// </summary>
        int MutantsInGame => mutantsSpawned.Sum(x => x.Value);

        public IReadOnlyDictionary<MutantType, int> MutantsSpawned => mutantsSpawned;
        public IReadOnlyDictionary<MutantType, int> MutantsAvailableInSpawners => mutantsAvailableInSpawners;


        /// <summary>
        /// Must run before any spawn or threshold call, because the maps are indexed directly by
        /// type elsewhere and a missing key would throw.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Registers this manager with the save system; OnSingletonDestroy removes the
            // registration.
            Game.SaveLoadManager.RegisterToSave(this);

            // Every configured type starts with StartingMutantsPopulationNumber in reserve and
            // none on the scene, so its starting population equals that number.
            foreach (Configuration.ShelterMutantsConfigurationNode.MutantPrefab mutantType in Game.Configurations.Shelter.Mutants.MutantTypes)
            {
                if (!mutantsAvailableInSpawners.ContainsKey(mutantType.mutantType))
                    mutantsAvailableInSpawners.Add(mutantType.mutantType,
                        Game.Configurations.Shelter.Mutants.StartingMutantsPopulationNumber);
                else
                    mutantsAvailableInSpawners[mutantType.mutantType] = Game.Configurations.Shelter.Mutants.StartingMutantsPopulationNumber;

                if (!timesSinceLastPopulationsGrowth.ContainsKey(mutantType.mutantType))
                    timesSinceLastPopulationsGrowth.Add(mutantType.mutantType, 0f);

                // Uses Add rather than the indexer, so a type listed twice in the configuration
                // throws here.
                mutantsSpawned.Add(mutantType.mutantType, 0);
            }

            // Removing the handler before adding it keeps at most one subscription per instance on
            // these static events if Init runs again.
            Mutant.MutantDied -= Mutant_MutantKilled;
            Mutant.MutantDied += Mutant_MutantKilled;

            // Subscribe to mutant lure update
            MutantsLure.MutantLureUsed -= MutantsLure_OnMutantsLureUsed;
            MutantsLure.MutantLureUsed += MutantsLure_OnMutantsLureUsed;
            
            MutantsLure.LureFinished -= MutantsLure_OnLureFinished;
            MutantsLure.LureFinished += MutantsLure_OnLureFinished;

            // Starting the clock now makes the first spawn attempt wait one full interval.
            timeOfLastSpawn = Time.time;

            // start spawning and population control coroutines
            currentSpawningCoroutine = StartCoroutine(HandlePeriodicalMutantsSpawn());
            currentPopulationControlCoroutine = StartCoroutine(HandlePopulationGrowth());
        }

        /// <summary>
        /// Runs on every mutant death: it restarts that type's growth cooldown, then shows an
        /// extinct toast at zero population or a nearly-extinct toast when the population lands
        /// exactly on the Yellow bottom.
        /// </summary>
        private void Mutant_MutantKilled(Mutant killedMutant)
        {
            // Reset respawn timer on given mutant type
            timesSinceLastPopulationsGrowth[killedMutant.mutantType] = 0;
            
            // Reads scene count plus reserve as they stand when the event fires.
            int remainingMutants = GetMutantPopulation(killedMutant.mutantType);
            // An extinct toast returns early, so the two toasts are never both shown for one
            // death.
            if (remainingMutants == 0)
            {
                TemporalSingleton<GUIMainMessageToastsController>.Me.DisplayMutantsPopulationToast(
                    Configuration.ShelterMainMessageToastsConfigurationNode.ToastTypes.MutantExtinct, killedMutant.mutantType);
                return;
            }

            // If population is not close to the lowest threshold...
            if (!PopulationCloseToLowestThreshold(remainingMutants, killedMutant))
                return;
            
            // ...otherwise display population dropped toast
            TemporalSingleton<GUIMainMessageToastsController>.Me.DisplayMutantsPopulationToast(
                Configuration.ShelterMainMessageToastsConfigurationNode.ToastTypes.MutantNearlyExtinct,
                killedMutant.mutantType);
        }

        /// <summary>
        /// True only while the type is Yellow and the remaining count equals Yellow's configured
        /// bottom, e.g. a bottom of 3 and 3 left; any other band, or any other count, gives false.
        /// </summary>
        private bool PopulationCloseToLowestThreshold(int remainingMutants, Mutant killedMutant)
        {
            ShelterMutantSpawnersManager.PopulationThreshold thresholdType = GetPopulationThreshold(killedMutant.mutantType);

            if (thresholdType != ShelterMutantSpawnersManager.PopulationThreshold.Yellow)
                return false;
            
            // Takes the first configuration entry for the Yellow band.
            return remainingMutants == Game.Configurations.Shelter.Mutants.PopulationThresholdInfos
                .FirstOrDefault(x => x.thresholdType == thresholdType).bottomThreshold;
        }

        /// <summary>
        /// Both coroutines are stopped, so reserves do not grow while a lure is active;
        /// MutantsLure_OnLureFinished restarts them.
        /// </summary>
        private void MutantsLure_OnMutantsLureUsed(MutantType type)
        {
            // Cancel periodical spawn coroutine if one is currently running
            if (currentSpawningCoroutine != null)
            {
                StopCoroutine(currentSpawningCoroutine);
            }
            
            // Growth is halted without clearing the per-type timers, so accumulated time carries
            // over when growth resumes.
            if (currentPopulationControlCoroutine != null)
            {
                StopCoroutine(currentPopulationControlCoroutine);
            }
            
            // Start coroutine that spawns desired type of mutant instead of random one
            currentSpawningCoroutine = StartCoroutine(
                HandleLureInducedMutantsSpawn(type));
        }

        /// <summary>
        /// Restarts the periodic spawn chain and the growth coroutine.
        /// </summary>
        private void MutantsLure_OnLureFinished()
        {
            // Cancel lure induced spawn if one is currently running
            if (currentSpawningCoroutine != null)
            {
                StopCoroutine(currentSpawningCoroutine);
            }
            
            // Start regular spawn coroutine
            currentSpawningCoroutine = StartCoroutine(
                HandlePeriodicalMutantsSpawn());
            
            //Start Population control coroutine
            currentPopulationControlCoroutine = StartCoroutine(HandlePopulationGrowth());
        }

        /// <summary>
        /// Each cycle waits out the shared interval, then tries to spawn the lured type; every path
        /// ends by starting the next link and storing it in currentSpawningCoroutine, so only
        /// StopCoroutine on that field ends the loop. The instant parameter is not read.
        /// </summary>
        IEnumerator HandleLureInducedMutantsSpawn(MutantType desiredType, bool instant = false)
        {
            // The same gate as the periodic chain, measured from the shared timeOfLastSpawn.
            yield return new WaitUntil(() => (Time.time - timeOfLastSpawn) > Game.Configurations.Shelter.Mutants.TimeBetweenSpawnAttempts);
            timeOfLastSpawn = Time.time;
            
            // If there is no available spawner...
            if (desiredType == MutantType.None || !AnyAvailableSpawnPoint(desiredType, out MutantSpawnPoint availableSpawnPoint))
            {
                // Retry spawn
                currentSpawningCoroutine = StartCoroutine(HandleLureInducedMutantsSpawn(desiredType));
                // No spawn point this cycle, so the chain moves on to the next interval instead of
                // ending.
                yield break;
            }

            // ...otherwise create new mutant of the lured type
            LureInducedSpawnMutant(availableSpawnPoint, desiredType);

            // Start a new coroutine
            currentSpawningCoroutine = StartCoroutine(HandleLureInducedMutantsSpawn(desiredType));
        }

        /// <summary>
        /// A one-off version of the lure spawn for callers outside the coroutine; it does nothing
        /// when the scene is not loaded, the type is None or no spawn point qualifies.
        /// </summary>
        public void ReplaceMutantWithLuredType(MutantType typeToSpawn)
        {
            // Sanity check
            if (!gameObject.scene.isLoaded)
            {
                Debug.LogError("Trying to replace mutant with lured type when scene is not loaded!");
                return;
            }
            
            // or if mutant to spawn is None
            if (typeToSpawn == MutantType.None || !AnyAvailableSpawnPoint(typeToSpawn, out MutantSpawnPoint availableSpawnPoint))
            {
                // skip
                return;
            }

            // ...Create new mutant of the lured type
            LureInducedSpawnMutant(availableSpawnPoint, typeToSpawn);
        }

        /// <summary>
        /// Stops both coroutine chains and removes every subscription and the save registration
        /// made in Init.
        /// </summary>
        protected override void OnSingletonDestroy()
        {
            StopAllCoroutines();

            MutantsLure.MutantLureUsed -= MutantsLure_OnMutantsLureUsed;
            MutantsLure.LureFinished -= MutantsLure_OnLureFinished;
            
            Mutant.MutantDied -= Mutant_MutantKilled;

            Game.SaveLoadManager.UnregisterFromSave(this);

            base.OnSingletonDestroy();
        }

        /// <summary>
        /// Adds each mutant at most once; ClearDeadMonsters later destroys the dead entries.
        /// </summary>
        public void Register(Mutant mutant)
        {
            if (currentSpawned == null)
                currentSpawned = new List<Mutant>();

            if (!currentSpawned.Contains(mutant))
                currentSpawned.Add(mutant);
        }

        /// <summary>
        /// Only removes the mutant from the tracked list; the counters are not changed.
        /// </summary>
        public void Unregister(Mutant mutant)
        {
            if (currentSpawned.Contains(mutant))
                currentSpawned.Remove(mutant);
        }

        /// <summary>
        /// Only lowers the scene count for the type; the reserve is not changed, so the population
        /// drops by one.
        /// </summary>
        public void LowerMutantsSpawnedCount(MutantType type)
        {
            mutantsSpawned[type]--;
        }

        /// <summary>
        /// Outside sandbox, checks every frame whether a simulation tick happened and, for each
        /// type whose band allows growth, adds the tick's time to its timer; once the timer exceeds
        /// the band's growthCooldown the reserve rises by one and the timer resets. Sandbox mode
        /// ends the coroutine at once.
        /// </summary>
        IEnumerator HandlePopulationGrowth()
        {
            if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
            {
                yield break;
            }
            
            // Snapshots the keys so the loop can write into the timer map while iterating.
            List<MutantType> populationTypes = timesSinceLastPopulationsGrowth.Keys.ToList();
            
            // Runs until stopped by a lure or by OnSingletonDestroy.
            while (true)
            {
                if (Game.KitchenServices.Stands.SimTick && CanMutantsPopulate())
                {
                    bool hasPopulationIncreased = false;
                    foreach (MutantType populationType in populationTypes)
                    {
                        ShelterMutantSpawnersManager.PopulationThreshold populationThreshold = GetPopulationThreshold(populationType);
                        if (CanThisPopulationBeIncreased(populationThreshold, populationType))
                        {
                            // Time only builds up on ticks where the type may grow, so Red or
                            // Black types do not bank time.
                            timesSinceLastPopulationsGrowth[populationType] += Game.KitchenServices.Stands.SimTickTime;
                            if (PopulationGrowthCooldownElapsed(populationType, populationThreshold))
                            {
                                // Growth goes into the reserve, so the new mutant can only appear
                                // through a later spawn.
                                mutantsAvailableInSpawners[populationType]++;
                                timesSinceLastPopulationsGrowth[populationType] = 0;
                                hasPopulationIncreased = true;
                            }
                        } 
                    }

                    // One event per pass, however many types grew on this tick.
                    if (hasPopulationIncreased)
                    {
                        MutantsPopulationIncreased?.Invoke();                        
                    }   
                }
                
                // Yields one frame, so a tick is checked once per frame.
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Compares against the growthCooldown of the first configured entry for the current band,
        /// so each band can grow at its own pace; the comparison is strict, so the timer must pass
        /// the cooldown, not just reach it.
        /// </summary>
        private bool PopulationGrowthCooldownElapsed(MutantType populationType, PopulationThreshold populationThreshold)
        {
            return timesSinceLastPopulationsGrowth[populationType] >
                   Game.Configurations.Shelter.Mutants.PopulationGrowthInfos.FirstOrDefault(x => x.thresholdType == populationThreshold).growthCooldown;
        }

        /// <summary>
        /// False when the mutants manager singleton does not exist, which also stops growth.
        /// </summary>
        private bool IsMutantUnlocked(MutantType populationType)
        {
            return TemporalSingleton<ShelterMutantsManager>.Me != null && TemporalSingleton<ShelterMutantsManager>.Me.IsMutantUnlocked(populationType);
        }

        /// <summary>
        /// Only unlocked types grow. Yellow grows with no cap, while Green grows only while reserve
        /// plus scene count stays below MaxMutantsPopulationNumber; Red and Black never grow here.
        /// </summary>
        private bool CanThisPopulationBeIncreased(PopulationThreshold populationThreshold, MutantType populationType)
        {
            bool mutantIsUnlocked = IsMutantUnlocked(populationType);
            // Reads both maps directly, so the type must already be a key, as Init ensures.
            int populationSize = mutantsAvailableInSpawners[populationType] + mutantsSpawned[populationType];
            return mutantIsUnlocked && (populationThreshold == ShelterMutantSpawnersManager.PopulationThreshold.Yellow ||
                   (populationThreshold == ShelterMutantSpawnersManager.PopulationThreshold.Green &&
                    populationSize < Game.Configurations.Shelter.Mutants.MaxMutantsPopulationNumber));
        }

        /// <summary>
        /// One link of the periodic spawn chain: it waits out the interval, picks a type by weight
        /// and population band, spawns it at a qualifying point, and always ends by starting the
        /// next link.
        /// </summary>
        IEnumerator HandlePeriodicalMutantsSpawn()
        {
            // Fills the spawn point cache the first time the chain runs, or again whenever it is
            // empty.
            if (mutantSpawnPoints == null || mutantSpawnPoints.Count == 0)
            {
                // Cache spawn points on scene
                mutantSpawnPoints = FindObjectsOfType<MutantSpawnPoint>().ToList();
            }

            // Wait between spawns
            yield return new WaitUntil(() => (Time.time - timeOfLastSpawn) > Game.Configurations.Shelter.Mutants.TimeBetweenSpawnAttempts);
            timeOfLastSpawn = Time.time;

            // Get type of mutant to spawn
            MutantType typeToSpawn = GetMutantTypeToSpawnByPopulation();
            
            // If there is no available spawner...
            if (typeToSpawn == MutantType.None || !AnyAvailableSpawnPoint(typeToSpawn, out MutantSpawnPoint availableSpawnPoint))
            {
                // Retry spawn
                currentSpawningCoroutine = StartCoroutine(HandlePeriodicalMutantsSpawn());
                // A None pick, which also happens when the population roll rejects a type, simply
                // waits for the next interval.
                yield break;
            }

            // ...otherwise create new mutant of the randomly picked type
            TrySpawnMutant(availableSpawnPoint, typeToSpawn);

            // Start a new coroutine when the current one has finished
            currentSpawningCoroutine = StartCoroutine(HandlePeriodicalMutantsSpawn());
        }

        /// <summary>
        /// Vultures get a random flying point, whether occupied or not. Other types get a random
        /// free ground point, but only when some other free ground point lies in a different
        /// SpawnPointsGroup, so free ground points must span at least two groups.
        /// </summary>
        private bool AnyAvailableSpawnPoint(MutantType typeToSpawn, out MutantSpawnPoint availableSpawnPoint)
        {
            MutantSpawnPoint spawnPoint = null;
            
            // Flying spawn points are never checked for occupancy.
            if (typeToSpawn == MutantType.MutatedVulture)
            {
                spawnPoint = mutantSpawnPoints.Where(x => x.forFlyingMutants).RandomElement();
            }
            else
            {
                spawnPoint = mutantSpawnPoints.Where(x => !x.IsOccupied && !x.forFlyingMutants).RandomElement();

                // On failure the picked point is still passed out while the method returns false.
                if (spawnPoint != null &&
                    !mutantSpawnPoints.Any(x => !x.IsOccupied && !x.forFlyingMutants && x.SpawnPointsGroup != spawnPoint.SpawnPointsGroup))
                {
                    Debug.LogWarning("There are no available spawners meeting the requirements");
                    availableSpawnPoint = spawnPoint;
                    return false;
                }
            }
            
            // A null pick, for example when no point matches, returns false.
            availableSpawnPoint = spawnPoint;
            return spawnPoint != null;
        }

        /// <summary>
        /// Uses the first configuration entry whose type matches.
        /// </summary>
        Mutant GetMutantPrefab(MutantType mutantType)
        {
            return Game.Configurations.Shelter.Mutants.MutantTypes.FirstOrDefault(x => x.mutantType == mutantType)
                .mutant;
        }

        /// <summary>
        /// The gated spawn used by the periodic chain and by loading; it refuses when the scene cap
        /// is reached or the type's reserve is below 1.
        /// </summary>
        public void TrySpawnMutant(MutantSpawnPoint mutantSpawnPoint, MutantType typeToSpawn)
        {
            // A reserve of 0 blocks spawning even when the scene still has room.
            if (IsMaximumMutantsOnScene || mutantsAvailableInSpawners[typeToSpawn] < 1)
            {
                Debug.LogWarning(
                    $"[ShelterMutantSpawnersManager] Cannot spawn more {typeToSpawn} mutants.");
                return;
            }

            SpawnMutant(mutantSpawnPoint, typeToSpawn);
        }

        /// <summary>
        /// Instantiates the type's prefab at the point and moves one unit from reserve to scene, so
        /// the population stays the same; in sandbox the reserve is left alone, so it never runs
        /// out there.
        /// </summary>
        public Mutant SpawnMutant(MutantSpawnPoint mutantSpawnPoint, MutantType typeToSpawn)
        {
            // Get prefab
            Mutant mutantPrefab = GetMutantPrefab(typeToSpawn);
            
            // Create a new mutant at spawn point
            var mutant = GameObject.Instantiate(mutantPrefab);

            // Set movement terrain
            mutant.SetMovementTerrain(movementTerrain);
            
            // Update mutant counters
            mutantsSpawned[typeToSpawn]++;
            // Outside sandbox, e.g. a reserve of 4 and a scene count of 1 become 3 and 2.
            if (!Singleton<GameManager>.Me.IsSandboxMode)
            {
                mutantsAvailableInSpawners[typeToSpawn]--;
            }
            
            // Set proper start/destination
            mutant.StartSpawnPoint = mutantSpawnPoint;
            mutant.PresentDestinationPoint = mutantSpawnPoint;
            mutant.transform.position = mutantSpawnPoint.transform.position;
            
            // Set spawn point occupied
            mutantSpawnPoint.SetPointOccupiedByMutant(mutantPrefab);

            // Returns the new instance to callers that spawn directly without the gates in
            // TrySpawnMutant.
            return mutant;
        }
        /// <summary>
        /// Checks only the scene cap, not the reserve, and raises only the scene count, so each
        /// lured mutant adds one to the population; it also leaves the point's occupancy unchanged.
        /// </summary>
        void LureInducedSpawnMutant(MutantSpawnPoint mutantSpawnPoint, MutantType typeToSpawn)
        {
            // Check for spawn limits
            if (IsMaximumMutantsOnScene)
            {
                Debug.Log($"Cannot spawn more {typeToSpawn} mutants");
                return;
            }

            // Create a new mutant at spawn
            var Mutant = GameObject.Instantiate(GetMutantPrefab(typeToSpawn));
            Mutant.SetMovementTerrain(movementTerrain);

            // Marks the instance as a lure spawn, unlike those made by SpawnMutant.
            Mutant.IsSpawnedViaLure = true;
            Mutant.StartSpawnPoint = mutantSpawnPoint;
            Mutant.PresentDestinationPoint = mutantSpawnPoint;
            Mutant.transform.position = mutantSpawnPoint.transform.position;
            
            // The reserve is not lowered here, unlike in SpawnMutant.
            mutantsSpawned[typeToSpawn]++;
        }

        /// <summary>
        /// Roulette pick with one added roll: every unlocked type starts at weight 1, an active
        /// monster-hunt quest multiplies its target type's weight, and then the picked type passes
        /// only if Random.value is at or below its band weight times its own weight. Otherwise, or
        /// when no type is unlocked, the result is None.
        /// </summary>
        MutantType GetMutantTypeToSpawnByPopulation()
        {
            var unlockedMutants = TemporalSingleton<ShelterMutantsManager>.Me.UnlockedMutants.Keys
                .Where(x => TemporalSingleton<ShelterMutantsManager>.Me.UnlockedMutants[x]).ToList();

            // Only unlocked types get a weight, so the quest multiplier below skips types that are
            // still locked.
            var typeThresholds = new Dictionary<MutantType, float>(unlockedMutants.Count);

            foreach (var type in unlockedMutants)
            {
                typeThresholds.Add(type, 1f);     
            }

            // Without a current quest every weight stays at 1 and each unlocked type is equally
            // likely.
            var quest = Game.CurrentShelterGameService.FactionsService.CurrentQuest;
            if (quest != null)
            {
                for (var i = 0; i < quest.Requirements.Count; i++)
                {
                    if (!(quest.Requirements[i] is MonsterHuntRequirement r))
                        continue;

                    var req = r;
                    // Negative multipliers are ignored, so weights never go negative.
                    if (req.SpawnRateMultiplier < 0 || !typeThresholds.ContainsKey(req.MutantType))
                        continue;
                    
                    typeThresholds[req.MutantType] *= req.SpawnRateMultiplier;
                }
            }

            // The total weight defines the range of the roll.
            float maxRange = 0;
            foreach (var type in unlockedMutants)
            {
                maxRange += typeThresholds[type];
            }
            
            // With the float overload the roll can land on either end of 0 to maxRange.
            var pickedRange = Random.Range(0, maxRange);
            var pickedType = MutantType.None;
            maxRange = 0;
            
            foreach (var type in unlockedMutants)
            {
                maxRange += typeThresholds[type];
                // Cumulative check: with weights A 1 and B 2, a roll of 1.5 passes A at 1 and
                // stops at B at 3.
                if (maxRange >= pickedRange)
                {
                    pickedType = type;
                    break;
                }
            }

            // Reached when no type is unlocked, since the sum and the roll are then both 0 and the
            // loop has nothing to visit.
            if (pickedType == MutantType.None)
                return MutantType.None;

            // The band weight scales with the quest multiplier, so a boosted type is also more
            // likely to pass the roll below.
            var currentPopulationWeight = Game.Configurations.Shelter.Mutants
                                              .GetThresholdWeight(GetPopulationThreshold(pickedType)) * typeThresholds[pickedType];
            
            // A weight of 1 or more always accepts; e.g. 0.5 rejects about half the picks.
            return Random.value <= currentPopulationWeight ? pickedType : MutantType.None;
        }

        /// <summary>
        /// Adds one to the type's reserve unless the game state has the Sandbox flag; the scene
        /// count is not changed here.
        /// </summary>
        public void BackToSpawnPoint(MutantType mutantType)
        {
            if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
                return;
            mutantsAvailableInSpawners[mutantType]++;
        }

        /// <summary>
        /// Sandbox always allows growth; otherwise growth is allowed when the tutorial is inactive,
        /// or once the current day reaches MutantPopulationUnlockDay.
        /// </summary>
        private bool CanMutantsPopulate()
        {
            if (Singleton<GameManager>.Me.IsSandboxMode)
                return true;

            // && binds tighter than ||, so this reads as not-in-tutorial or (in tutorial and the
            // day is not before the unlock day).
            return !Game.CurrentShelterGameService.Tutorial.IsActive 
                   || Game.CurrentShelterGameService.Tutorial.IsActive 
                   && !(Game.CurrentShelterGameService.ShelterTimeManager.CurrentDay 
                   < Game.Configurations.Shelter.Tutorial.MutantPopulationUnlockDay);
        }
        
        /// <summary>
        /// Day-end rule per unlocked type: Red or Black jumps to Yellow's bottom, Yellow moves
        /// toward Green's bottom, and Green gains one, which SetMutantPopulation then caps. The
        /// event is raised once if any type ended larger than it started.
        /// </summary>
        public void MutantPopulationChangeOnDayEnd()
        {
            if (!CanMutantsPopulate())
                return;
            
            ShelterMutantSpawnersManager.PopulationThreshold thresholdType;
            bool hasPopulationIncreased = false;

            foreach (var mutantType in Game.Configurations.Shelter.Mutants.MutantTypes)
            {
                if (!IsMutantUnlocked(mutantType.mutantType))
                    continue;
                
                thresholdType = GetPopulationThreshold(mutantType.mutantType);
                int currentPopulationSize = GetMutantPopulation(mutantType.mutantType);

                // last threshold
                if (thresholdType == PopulationThreshold.Red || thresholdType == PopulationThreshold.Black)
                    SetMutantPopulation(mutantType.mutantType, Game.Configurations.Shelter.Mutants.PopulationThresholdInfos
                        .FirstOrDefault(x => x.thresholdType == PopulationThreshold.Yellow).bottomThreshold);

                else if (thresholdType == PopulationThreshold.Yellow)
                {
                    // The Green bottom is both the target and the cap for a Yellow type's step.
                    int populationMax = Game.Configurations.Shelter.Mutants.PopulationThresholdInfos.FirstOrDefault(x => x.thresholdType == PopulationThreshold.Green).bottomThreshold;
                    // With a Green bottom of 10, a population of 7 becomes 8, while 8 or 9 jumps
                    // straight to 10.
                    if (GetMutantPopulation(mutantType.mutantType) < populationMax - 2)
                        SetMutantPopulation(mutantType.mutantType, currentPopulationSize + 1);
                    else SetMutantPopulation(mutantType.mutantType,populationMax);
                }

                else if (thresholdType == PopulationThreshold.Green)
                    SetMutantPopulation(mutantType.mutantType, currentPopulationSize + 1);

                // Compared with the size read before the change, so a capped or unchanged
                // population does not count as growth.
                if (!hasPopulationIncreased && GetMutantPopulation(mutantType.mutantType) > currentPopulationSize)
                {
                    hasPopulationIncreased = true;
                }
            }

            if(hasPopulationIncreased)
            {
                MutantsPopulationIncreased?.Invoke();
            }
        }

        /// <summary>
        /// Sandbox always reports Green. Otherwise the descending list is walked in its given order
        /// and the first entry whose bottom is at or below the population wins, so the list has to
        /// run from the highest bottom down; e.g. bottoms 10, 5 and 1 put a population of 7 in the
        /// band with bottom 5.
        /// </summary>
        private ShelterMutantSpawnersManager.PopulationThreshold GetPopulationThreshold(MutantType mutantType)
        {
            if (Singleton<GameManager>.Me.IsSandboxMode)
                return ShelterMutantSpawnersManager.PopulationThreshold.Green;
            
            int populationSize = GetMutantPopulation(mutantType);
            var populationInfosDescending =
                Game.Configurations.Shelter.Mutants.PopulationThresholdInfosDescending;
            for (int i = 0; i < populationInfosDescending.Count; i++)
            {
                if (populationSize >= populationInfosDescending[i].bottomThreshold)
                    return populationInfosDescending[i].thresholdType;
            }

            // Below every configured bottom, for example at zero when the lowest bottom is 1.
            return ShelterMutantSpawnersManager.PopulationThreshold.Black;
        }
        /// <summary>
        /// Scene count plus reserve; an unknown type reads as 0 instead of throwing.
        /// </summary>
        public int GetMutantPopulation(MutantType mutantType)
        {
            int population = 0;
            if (mutantsSpawned.ContainsKey(mutantType))
            {
                population += mutantsSpawned[mutantType];
            }

            if (MutantsAvailableInSpawners.ContainsKey(mutantType))
            {
                population += MutantsAvailableInSpawners[mutantType];
            }

            return population;
        }

        /// <summary>
        /// Sets a total population by writing only the reserve: the scene count is subtracted, the
        /// result floored at 0 and capped at MaxMutantsPopulationNumber.
        /// </summary>
        public void SetMutantPopulation(MutantType mutantType, int population)
        {
            if (!mutantsAvailableInSpawners.ContainsKey(mutantType))
            {
                Debug.LogWarning("Dictionary does not contain the value of " + mutantType);
                return;
            }

            // A target of 8 with 3 on the scene leaves a reserve of 5; a target of 2 with 3 on the
            // scene leaves 0, so the population stays at 3.
            population = Mathf.Max(0, population - mutantsSpawned[mutantType]);
                
            // The cap limits the reserve, not the total, so scene mutants can push the total above
            // it.
            mutantsAvailableInSpawners[mutantType] = Mathf.Min(population, Game.Configurations.Shelter
                .Mutants.MaxMutantsPopulationNumber);
        }

        /// <summary>
        /// Destroys the GameObject of every tracked mutant that is no longer alive and drops it
        /// from the list.
        /// </summary>
        public void ClearDeadMonsters()
        {
            for (int i = 0; i < currentSpawned.Count; i++)
            {
                if (currentSpawned[i].IsAlive == false)
                {
                    Destroy(currentSpawned[i].gameObject);
                    currentSpawned.RemoveAt(i);
                    // Steps back after RemoveAt so the element that shifted into this index is not
                    // skipped.
                    i--;
                }
            }
        }

        /// <summary>
        /// This property and SavePriority have no setter or initializer, so they read false and 0.
        /// </summary>
        public bool SaveInDefaultSave { get; }
        public int SavePriority { get; }

        /// <summary>
        /// The save pack is built from this instance's current state.
        /// </summary>
        public ISavePack SaveYourself()
        {
            return new ShelterMutantSpawnersManagerSave().Set(this);
        }

        /// <summary>
        /// Populations are restored first so the reserves hold the full saved totals; restoring the
        /// scene mutants then moves units from reserve to scene through TrySpawnMutant.
        /// </summary>
        public void LoadSavedData(
          Dictionary<MutantType, int> spawnedMutants,
          Dictionary<MutantType, int> mutantsPopulations)
        {
            // Reversing these two calls would make SetMutantPopulation subtract the restored scene
            // counts again.
            LoadMutantsPopulations(mutantsPopulations);
            LoadSpawnedMutants(spawnedMutants);
        }

        private void LoadMutantsPopulations(Dictionary<MutantType, int> mutantsPopulations)
        {
            foreach (KeyValuePair<MutantType, int> mutantsPopulation in mutantsPopulations)
                SetMutantPopulation(mutantsPopulation.Key, mutantsPopulation.Value);
        }

        /// <summary>
        /// Points are chosen for the whole queue before any mutant is placed. A non-flying entry is
        /// dropped, not queued, when no free ground point exists, or none outside the chosen
        /// point's group.
        /// Vultures take the first flying point regardless of occupancy.
        /// </summary>
        private void LoadSpawnedMutants(Dictionary<MutantType, int> spawnedMutants)
        {
            // Reads whatever mutantSpawnPoints holds now; the periodic chain fills that cache when
            // it runs, so an empty cache gives no points and non-flying entries are dropped.
            Queue<(MutantType type, MutantSpawnPoint spawnPoint)> mutantsToSpawn = new Queue<(MutantType type, MutantSpawnPoint spawnPoint)>();
            
            foreach (var mutantInfo in spawnedMutants)
            {
                for (int i = 0; i < mutantInfo.Value; i++)
                {
                    MutantSpawnPoint availableSpawnPoint = null;
                    if (mutantInfo.Key == MutantType.MutatedVulture)
                    {
                        availableSpawnPoint = mutantSpawnPoints.FirstOrDefault(x => x.forFlyingMutants);
                    }
                    else
                    {
                        availableSpawnPoint = mutantSpawnPoints.Where(x => !x.IsOccupied && !x.forFlyingMutants)
                            .RandomElement();
                        
                        if (availableSpawnPoint == null ||
                            !mutantSpawnPoints.Any(x => !x.IsOccupied && !x.forFlyingMutants && x.SpawnPointsGroup != availableSpawnPoint.SpawnPointsGroup))
                        {
                            Debug.LogWarning("There are no available spawners meeting the requirements");
                            continue;
                        }   
                    }
                    
                    mutantsToSpawn.Enqueue((mutantInfo.Key, availableSpawnPoint));
                }
            }
            
            // Placement is spread out over a coroutine, so the mutants appear over time after
            // loading instead of all at once.
            StartCoroutine(SpawnLoadedMutants(mutantsToSpawn));
        }

        /// <summary>
        /// Goes through TrySpawnMutant, so an entry is skipped with a warning when the scene cap is
        /// reached or the type's reserve is already empty.
        /// </summary>
        IEnumerator SpawnLoadedMutants(Queue<(MutantType type, MutantSpawnPoint spawnPoint)> queue)
        {
            while (queue.Count > 0)
            {
                var mutantToSpawn = queue.Dequeue();
                TrySpawnMutant(mutantToSpawn.spawnPoint, mutantToSpawn.type);
                // Waits DELAY_BETWEEN_SPAWNS_AFTER_LOAD seconds after each entry, so e.g. ten
                // entries take about one second.
                yield return new WaitForSeconds(DELAY_BETWEEN_SPAWNS_AFTER_LOAD);
            }
        }
    }
}
