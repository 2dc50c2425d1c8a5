/*
 * Spawns, tracks, saves and restores customers. A non-generic base hooks day-end and day-phase
 * events from the current sushi game service and resolves prefab ids to customers, with a random
 * fallback. A generic layer keeps a per-customer record dictionary and disposes those customers
 * when a day ends. The environment controller repeatedly spawns wandering customers during the
 * Regular phase, each tied to one free points-of-interest chain. It saves them as parallel arrays
 * and rebuilds them on load after replacing the current ones. Init must precede spawning, and
 * Deinit removes the event handlers that Init added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sushi.Configuration;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public abstract class SushiCustomersController : MonoBehaviour
    {
        /// <summary>
        /// Serialized id exposed through UniqueId.
        /// </summary>
        [SerializeField] private int uniqueId;
        
        public abstract ISushiCustomersControllerSaveData Save();

        public abstract void Load(ISushiCustomersControllerSaveData data);

        public int UniqueId => uniqueId;

        protected SushiCustomersProvider customersProvider;
        protected SushiCustomersConfiguration customersConfig;

        /// <summary>
        /// Subscribes to global service events. Deinit must be called to remove the handlers.
        /// </summary>
        public virtual void Init(SushiCustomersConfiguration config, SushiCustomersProvider sushiCustomersProvider)
        {
            Game.CurrentSushiGameService.DayFlow.DayEnded += OnDayEnded;
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged += OnCurrentDayPhaseChanged;
            customersConfig = config;
            customersProvider = sushiCustomersProvider;
        }

        public virtual void Deinit()
        {
            Game.CurrentSushiGameService.DayFlow.DayEnded -= OnDayEnded;
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged -= OnCurrentDayPhaseChanged;
            // Only the configuration is cleared. The provider reference stays set.
            customersConfig = null;
        }

        protected virtual void OnDayEnded()
        {
            
        }
        
        protected virtual void OnCurrentDayPhaseChanged(SushiDayPhase previous, SushiDayPhase current)
        {
            
        }

        /// <summary>
        /// An InvalidOperationException from the provider is logged and replaced with a random
        /// customer, so loading still produces an NPC.
        /// </summary>
        protected SushiCustomer GetCustomer(string prefabId, SushiCustomersProvider customersProvider)
        {
            try
            {
                return customersProvider.GetCustomer(prefabId);
            }
            catch (InvalidOperationException exception)
            {
                Debug.LogError($"The following exception occured when trying to get customer with id={prefabId} and was handled by providing a random customer:\n{exception.Message}");
                return customersProvider.GetRandomCustomer();
            }
        }
    }

    public class SushiEnvironmentCustomerController : SushiCustomersController<SushiEnvironmentCustomerController.CustomerRecord>
    {
        private Coroutine activeSpawnCoroutine;

        public override void Init(SushiCustomersConfiguration config, SushiCustomersProvider sushiCustomersProvider)
        {
            base.Init(config, sushiCustomersProvider);
            
            // Stored so Deinit can stop it. The routine overwrites this field each time it
            // restarts itself.
            activeSpawnCoroutine = Game.Coroutines.StartCoroutine(CustomerSpawningRoutine());
        }

        public override void Deinit()
        {
            base.Deinit();
            Game.Coroutines.StopAndClearCoroutine(ref activeSpawnCoroutine);
        }

        /// <summary>
        /// Each run spawns at most one customer and then starts a fresh copy of itself.
        /// </summary>
        private System.Collections.IEnumerator CustomerSpawningRoutine()
        {
            var timeService = Game.CurrentSushiGameService.SushiTime;
            // Spawning waits until the time service is initialized, the phase is Regular, and the
            // phase's time limit has not been reached.
            yield return new WaitUntil(() => timeService.Initialized &&
                                             timeService.CurrentPhase == SushiDayPhase.Regular
                                             && !timeService.CurrentDayPhaseReachedTimeLimited());
            
            // A random delay from configuration comes between the wait and the spawn.
            yield return new WaitForSeconds(customersConfig.GetRandomEnvironmentCustomerSpawnInterval());
            SpawnCustomer();

            // The new coroutine replaces the reference, so stopping activeSpawnCoroutine always
            // targets the latest instance.
            activeSpawnCoroutine = Game.Coroutines.StartCoroutine(CustomerSpawningRoutine());
        }

        private void SpawnCustomer()
        {
            // The start point and final destination come from the provider's movement setup. The
            // POI chain is chosen separately.
            var (point, targetDestination) = customersProvider.GetRandomMovementSetup();

            // find path POI's
            SushiCustomersProvider.PointsOfInterestsChain data = customersProvider.PointsOfInterestsChains.RandomElement(x => !x.IsOccupied);

            // failsafe if there is no valid POI to go
            if (data == null)
            {
                return;
            }

            // New customers start at the beginning of the chosen chain's type.
            var behaviourData = new EnvironmentCustomerBehaviourData
            {
                state = EnvironmentCustomerBehaviourData.State.JustSpawned,
                finalDestination = targetDestination,
                pointOfInterests = data.Type,
                chainProgressIndex = 0
            };

            // Marking the chain occupied keeps later spawns and loads from picking it.
            data.IsOccupied = true;
            
            var behaviour = new EnvironmentCustomerBehaviour(behaviourData, OnBehaviourCompleted, data);

            var movementSpeed = customersConfig.GetRandomEnvironmentCustomerMovementSpeed();
            var customer = customersProvider.GetRandomCustomer();
            customer.Init(point, Quaternion.identity, transform, movementSpeed, behaviour, OnCustomerReachedFinalDestination);
            
            // This record is what Save serializes and what day-phase changes are forwarded
            // through.
            spawnedCustomersData.Add(customer, new CustomerRecord(behaviour, behaviourData));
        }

        /// <summary>
        /// Behaviour completion and reaching the destination both end in DisposeCustomer.
        /// </summary>
        private void OnBehaviourCompleted(EnvironmentCustomerBehaviour behaviour)
        {
            OnCustomerReachedFinalDestination(behaviour.Owner);
        }

        private void OnCustomerReachedFinalDestination(SushiCustomer customer)
        {
            DisposeCustomer(customer);
        }

        public override ISushiCustomersControllerSaveData Save()
        {
            // Every array is built from the same dictionary's Keys or Values. Dictionary keys and
            // values enumerate in matching order, so index i describes one customer across all
            // five arrays.
            var spawnLocations = spawnedCustomersData.Keys.Select(x => x.transform.position).ToArray();
            var spawnRotations = spawnedCustomersData.Keys.Select(x => x.transform.rotation).ToArray();

            var saveData = new SaveData
            {
                prefabIds = spawnedCustomersData.Keys.Select(x => x.PrefabId).ToArray(),
                positions = spawnLocations,
                rotations = spawnRotations,
                behavioursData = spawnedCustomersData.Values.Select(x => x.data).ToArray(),
                speeds = spawnedCustomersData.Keys.Select(x => x.MovementSpeed).ToArray()
            };
            
            return saveData;
        }

        public override void Load(ISushiCustomersControllerSaveData data)
        {
            // A null or foreign save type leaves the current customers untouched.
            if (data == null || !IsSaveDataTypeValid(data))
            {
                return;
            }

            var saveData = (SaveData)data;
            if (IsSaveValid(saveData))
            {
                return;
            }

            // Existing customers are disposed only once the data has passed the checks above.
            CleanupExistingCustomers();

            // Iterates by positions.Length, so it relies on the size check having made all arrays
            // equal length.
            for (int index = 0, size = saveData.positions.Length; index < size; index++)
            {
                LoadNpc(saveData, index);
            }
        }

        /// <param name="saveData">Should be valid. No safety checks occur in this method</param>
        private void LoadNpc(SaveData saveData, int npcIndex)
        {
            var prefabId = saveData.prefabIds[npcIndex];
            var position = saveData.positions[npcIndex];
            var rotation = saveData.rotations[npcIndex];
            var speed = saveData.speeds[npcIndex];
            var behaviourData = saveData.behavioursData[npcIndex];

            // A customer whose chain is missing or already taken is skipped rather than loaded.
            if (!TrySetCorrectPoi(behaviourData, out var poisData))
            {
                return;
            }
            
            var behaviour = new EnvironmentCustomerBehaviour(behaviourData, OnBehaviourCompleted, poisData);
            // Falls back to a random customer if the prefab id cannot be resolved.
            var customer = GetCustomer(prefabId, customersProvider);
            
            customer.Init(position, rotation, transform, speed, behaviour, OnCustomerReachedFinalDestination);
            spawnedCustomersData.Add(customer, new CustomerRecord(behaviour, behaviourData));
        }

        private bool TrySetCorrectPoi(EnvironmentCustomerBehaviourData behaviourData, out SushiCustomersProvider.PointsOfInterestsChain matchingPoiData)
        {
            // The first chain whose Type equals the saved pointOfInterests is chosen.
            matchingPoiData = customersProvider.PointsOfInterestsChains.FirstOrDefault(x =>
                x.Type == behaviourData.pointOfInterests);
            
            if (matchingPoiData == null)
            {
                return false;
            }

            // If two saved customers share a chain type, only the first is restored.
            if (matchingPoiData.IsOccupied)
            {
                return false;
            }

            // The chain is claimed here, as SpawnCustomer does for new customers.
            matchingPoiData.IsOccupied = true;
            return true;
        }

        private static bool IsSaveValid(SaveData data)
        {
            if (!CheckCollectionsNonNull(data))
            {
                return true;
            }

            if (!CheckCollectionSizes(data))
            {
                return true;
            }

            return false;
        }

        protected override void OnCurrentDayPhaseChanged(SushiDayPhase previousPhase, SushiDayPhase currentPhase)
        {
            base.OnCurrentDayPhaseChanged(previousPhase, currentPhase);

            // Each environment behaviour is given the new phase only.
            foreach (var record in spawnedCustomersData.Values)
            {
                record.behaviour.OnCurrentDayPhaseChanged(currentPhase);
            }
        }

        private static bool IsSaveDataTypeValid(ISushiCustomersControllerSaveData data)
        {
            // Only this controller's private SaveData type is accepted. Anything else is logged.
            if (data is SaveData)
            {
                return true;
            }
            else
            {
                Debug.LogError($"Tried to load {nameof(SushiSpecialCustomersController)} with data of type {data.GetType().FullName}. This is not allowed and no loading will occur.");
                return false;
            }
        }

        private static bool CheckCollectionsNonNull(SaveData saveData)
        {
            // All five arrays must be present before their lengths are compared.
            var hasNonNull = saveData.behavioursData != null && saveData.prefabIds != null && saveData.positions != null && saveData.rotations != null && saveData.speeds != null;
            if (!hasNonNull)
            {
                Debug.LogError(
                    $"Error occurred during load of {nameof(SushiSpecialCustomersController)}. Some Save collections are null! Will not load NPCs.");
            }

            return hasNonNull;
        }

        private static bool CheckCollectionSizes(SaveData saveData)
        {
            // Equal min and max means equal lengths. For example, lengths 3, 3, 3, 2, 3 give min 2
            // and max 3, so nothing loads.
            var min = Mathf.Min(saveData.prefabIds.Length, saveData.positions.Length, saveData.rotations.Length,
                saveData.behavioursData.Length, saveData.speeds.Length);
            var max = Mathf.Max(saveData.prefabIds.Length, saveData.positions.Length, saveData.rotations.Length,
                saveData.behavioursData.Length, saveData.speeds.Length);
            
            if (min != max)
            {
                Debug.LogError(
                    $"Error occurred during load of {nameof(SushiSpecialCustomersController)}. " +
                    $"Save collections are of different size (min={min}, max={max})! Will not load NPCs.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Parallel arrays, one entry per customer at the same index.
        /// </summary>
        [Serializable]
        private class SaveData : ISushiCustomersControllerSaveData
        {
            public float[] speeds;
            public string[] prefabIds;
            public Vector3[] positions;
            public Quaternion[] rotations;
            public EnvironmentCustomerBehaviourData[] behavioursData;
        }

        /// <summary>
        /// Pairs a live behaviour with the data object it mutates, which is what gets saved.
        /// </summary>
        public class CustomerRecord
        {
            public readonly EnvironmentCustomerBehaviour behaviour;
            public readonly EnvironmentCustomerBehaviourData data;

            public CustomerRecord(EnvironmentCustomerBehaviour behaviour, EnvironmentCustomerBehaviourData data)
            {
                this.behaviour = behaviour;
                this.data = data;
            }
        }
    }

    public abstract class SushiCustomersController<T> : SushiCustomersController
    {
        /// <summary>
        /// Keyed by the spawned customer instance.
        /// </summary>
        protected readonly Dictionary<SushiCustomer, T> spawnedCustomersData = new Dictionary<SushiCustomer, T>();

        /// <summary>
        /// Every tracked customer is disposed at day end.
        /// </summary>
        protected override void OnDayEnded()
        {
            base.OnDayEnded();
            CleanupExistingCustomers();
        }

        protected void CleanupExistingCustomers()
        {
            // Iterates over a copy because DisposeCustomer removes entries from the dictionary
            // during the loop.
            foreach (var customer in spawnedCustomersData.Keys.ToList())
            {
                DisposeCustomer(customer);
            }

            spawnedCustomersData.Clear();
        }

        protected void DisposeCustomer(SushiCustomer customer)
        {
            // The customer is dropped from tracking, then deinitialized, which releases any
            // checkout slot, and then handed back to the provider.
            spawnedCustomersData.Remove(customer);
            customer.Deinit();
            customersProvider.DisposeOfCustomer(customer);
        }
    }
}
