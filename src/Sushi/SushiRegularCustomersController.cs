/*
 * Drives the regular walk-in customers. While the day is in its Regular phase and within its time
 * limit, a countdown spawns a customer at a random interval with a preferred ingredient. Each
 * customer's behaviour asks GetCheckoutSlot for a slot holding a dish. One cooldown is shared by
 * all customers, so a slot is handed out at most once per configured interval. Save writes each
 * customer as one index across parallel arrays, and Load checks those arrays before clearing the
 * current customers and rebuilding them.
 */
using Sushi.Configuration;
using System;
using System.Linq;
using UnityEngine;

namespace Sushi
{
    public class SushiRegularCustomersController : SushiCustomersController<SushiRegularCustomersController.CustomerRecord>
    {
        /// <summary>
        /// Its bounds are copied into each new customer's behaviour data at spawn.
        /// </summary>
        [SerializeField] private BoxCollider checkoutActiveArea;

        private SushiCheckoutStand checkoutStand;

        private float spawnTimer;
        /// <summary>
        /// Counts down every active frame and may go below zero. Zero or less means a slot may be
        /// handed out.
        /// </summary>
        private float tryPickupDishCooldownTimer;

        /// <summary>
        /// Looked up from the kitchen object container on first use and then cached. The lookup
        /// repeats while the cache is null.
        /// </summary>
        private SushiCheckoutStand CheckoutStand
        {
            get
            {
                if (checkoutStand == null)
                {
                    checkoutStand = Game.KitchenServices.ObjectContainer.GetObject<SushiCheckoutStand>();
                }

                return checkoutStand;
            }
        }

        public override void Init(SushiCustomersConfiguration config, SushiCustomersProvider sushiCustomersProvider)
        {
            base.Init(config, sushiCustomersProvider);
            // The first spawn waits a random interval rather than happening on the first frame.
            spawnTimer = customersConfig.GetRandomRegularCustomerSpawnInterval();
        }

        /// <summary>
        /// Customers are returned to the provider and the dictionary is cleared before the base
        /// class tears down.
        /// </summary>
        public override void Deinit()
        {
            foreach (SushiCustomer customer in spawnedCustomersData.Keys)
            {
                customersProvider.DisposeOfCustomer(customer);
            }

            spawnedCustomersData.Clear();

            base.Deinit();
        }

        public override ISushiCustomersControllerSaveData Save()
        {
            // Keys and Values of an unchanged Dictionary enumerate in matching order, so index i
            // in every array describes the same customer.
            Vector3[] positions = spawnedCustomersData.Keys.Select(x => x.transform.position).ToArray();
            Quaternion[] rotations = spawnedCustomersData.Keys.Select(x => x.transform.rotation).ToArray();
            return new SaveData
            {
                prefabIds = spawnedCustomersData.Keys.Select(x => x.PrefabId).ToArray(),
                positions = positions,
                rotations = rotations,
                servingCollectUnlockTime = tryPickupDishCooldownTimer,
                behavioursData = spawnedCustomersData.Values.Select(x => x.data).ToArray(),
                speeds = spawnedCustomersData.Keys.Select(x => x.MovementSpeed).ToArray()
            };
        }

        /// <summary>
        /// All checks run before CleanupExistingCustomers, so a null, mistyped or inconsistent save
        /// leaves the current customers untouched.
        /// </summary>
        public override void Load(ISushiCustomersControllerSaveData data)
        {
            if (data == null || (!IsSaveDataTypeValid(data)))
            {
                return;
            }

            SaveData saveData = (SaveData)data;

            // IsSaveValid returns true when the save cannot be used, so this exits on a bad save.
            if (IsSaveValid(saveData))
            {
                return;
            }

            CleanupExistingCustomers();

            float maxCollectDelay = customersConfig.RegularCustomerOrderCollectAttemptInterval;
            // The saved timer can be negative because it keeps counting down. With an interval of
            // 5, clamping turns 7 into 5 and -3 into 0.
            tryPickupDishCooldownTimer = Mathf.Clamp(saveData.servingCollectUnlockTime, 0, maxCollectDelay);

            // The checks guarantee that positions, prefabIds, rotations, speeds and behavioursData
            // all have this length.
            int npcsCount = saveData.positions.Length;
            for (int npcIndex = 0; npcIndex < npcsCount; npcIndex++)
            {
                LoadNpc(saveData, npcIndex);
            }
        }

        /// <summary>
        /// A customer whose saved slot cannot be found is skipped, and the others still load.
        /// </summary>
        private void LoadNpc(SaveData saveData, int npcIndex)
        {
            string prefabId = saveData.prefabIds[npcIndex];
            Vector3 position = saveData.positions[npcIndex];
            Quaternion rotation = saveData.rotations[npcIndex];
            float speed = saveData.speeds[npcIndex];
            RegularCustomerBehaviourData behaviourData = saveData.behavioursData[npcIndex];

            if (!TrySetCorrectCheckoutSlot(behaviourData))
            {
                return;
            }

            // The behaviour gets the same callbacks as a freshly spawned one, so loaded and
            // spawned customers ask for slots and finish the same way.
            RegularCustomerBehaviour behaviour =
                new RegularCustomerBehaviour(behaviourData, GetCheckoutSlot, OnBehaviourComplete);
            SushiCustomer customer = GetCustomer(prefabId, customersProvider);
            customer.Init(position, rotation, transform, speed,
                behaviour, OnCustomerReachedFinalDestination);

            spawnedCustomersData.Add(customer, new CustomerRecord(behaviour, behaviourData));
        }

        private void OnBehaviourComplete(RegularCustomerBehaviour behaviour)
        {
            OnCustomerReachedFinalDestination(behaviour.Owner);
        }

        /// <summary>
        /// Only the slot id survives in the save, so the slot object is looked up again among the
        /// regular slots. An id of -1 means the customer held no slot.
        /// </summary>
        private bool TrySetCorrectCheckoutSlot(RegularCustomerBehaviourData behaviourData)
        {
            if (behaviourData.currentlyOccupiedSlotId == -1)
            {
                behaviourData.CurrentlyOccupiedCheckoutSlot = null;
                return true;
            }

            SushiCheckoutSlot checkoutSlot = CheckoutStand.RegularCheckoutSlots.FirstOrDefault(x =>
                x.UniqueId == behaviourData.currentlyOccupiedSlotId);
            if (checkoutSlot == null)
            {
                Debug.LogError("Error loading slot. NPC will not be loaded.");
                return false;
            }

            behaviourData.CurrentlyOccupiedCheckoutSlot = checkoutSlot;
            return true;
        }

        /// <summary>
        /// Returns true, meaning the save is unusable, when any array is null or the lengths
        /// differ. The null check comes first because the size check reads every Length.
        /// </summary>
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

        private static bool IsSaveDataTypeValid(ISushiCustomersControllerSaveData data)
        {
            bool validType = data is SaveData;
            if (!validType)
            {
                Debug.LogError(
                    $"Tried to load {nameof(SushiRegularCustomersController)} " +
                    $"with data of type {data.GetType().FullName}. This is not allowed and no loading will occur.");
            }

            return validType;
        }

        private static bool CheckCollectionsNonNull(SaveData saveData)
        {
            bool isNull = saveData.behavioursData == null || saveData.prefabIds == null ||
                          saveData.positions == null || saveData.rotations == null || saveData.speeds == null;
            if (isNull)
            {
                Debug.LogError($"Error occurred during load of {nameof(SushiRegularCustomersController)}. " +
                               $"Some Save collections are null! Will not load NPCs.");
            }

            return !isNull;
        }

        /// <summary>
        /// The lengths must all match because LoadNpc reads every array at the same index.
        /// </summary>
        private static bool CheckCollectionSizes(SaveData saveData)
        {
            // Example: lengths 3, 3, 2, 3, 3 give min 2 and max 3, so the save is rejected. Equal
            // lengths pass, including all zero.
            int min = new[]
            {
                saveData.prefabIds.Length, saveData.positions.Length, saveData.rotations.Length,
                saveData.behavioursData.Length, saveData.speeds.Length
            }.Min();
            int max = new[]
            {
                saveData.prefabIds.Length, saveData.positions.Length, saveData.rotations.Length,
                saveData.behavioursData.Length, saveData.speeds.Length
            }.Max();
            if (min != max)
            {
                Debug.LogError($"Error occurred during load of {nameof(SushiRegularCustomersController)}. " +
                               $"Save collections are of different size (min={min}, max={max})! " +
                               $"Will not load NPCs.");
                return false;
            }

            return true;
        }

        protected override void OnCurrentDayPhaseChanged(SushiDayPhase previousPhase,
            SushiDayPhase currentPhase)
        {
            base.OnCurrentDayPhaseChanged(previousPhase, currentPhase);

            // Each behaviour learns of the new phase after the base class has handled it.
            foreach (CustomerRecord customerBehaviour in spawnedCustomersData.Values)
            {
                customerBehaviour.behaviour.OnCurrentDayPhaseChanged(currentPhase);
            }
        }

        private void OnCustomerReachedFinalDestination(SushiCustomer customer)
        {
            DisposeCustomer(customer);
        }

        private void Update()
        {
            SushiTimeManager gameTimeManager = Game.CurrentSushiGameService.SushiTime;
            // Both timers pause until the time manager is initialized, outside the Regular phase,
            // and once the phase's time limit is reached.
            if (!gameTimeManager.Initialized || gameTimeManager.CurrentPhase != SushiDayPhase.Regular ||
                gameTimeManager.CurrentDayPhaseReachedTimeLimited())
            {
                return;
            }

            HandleSpawnTimer();
            HandlePickupCooldownTimer();
        }

        private void HandleSpawnTimer()
        {
            spawnTimer -= Time.deltaTime;
            // The timer is reset before the spawn check. A spawn refused because no preferred
            // ingredient can be chosen therefore still waits a whole new interval. Any overshoot
            // below zero is dropped rather than carried over.
            if (spawnTimer <= 0.0f)
            {
                spawnTimer = customersConfig.GetRandomRegularCustomerSpawnInterval();
                if (Game.CurrentSushiGameService.CustomersPreferences.CanSelectPreferredIngredient())
                {
                    SpawnRegularCustomer();
                }
            }
        }
        
        private void HandlePickupCooldownTimer()
        {
            // There is no floor here, so the value can go negative. Load clamps it when restoring.
            tryPickupDishCooldownTimer -= Time.deltaTime;
        }


        private void SpawnRegularCustomer()
        {
            (Vector3 startPoint, Vector3 finalPoint) = customersProvider.GetRandomMovementSetup();
            SushiCustomer customer = customersProvider.GetRandomCustomer();

            // If the provider hands back a customer that is already tracked, that customer is
            // disposed and nothing spawns until the next interval.
            if (spawnedCustomersData.ContainsKey(customer))
            {
                Debug.LogError("Corrupted npc, HACK handled.");
                DisposeCustomer(customer);
                return;
            }

            // The slot id -1 matches the no-slot value that TrySetCorrectCheckoutSlot expects on
            // load.
            RegularCustomerBehaviourData data = new RegularCustomerBehaviourData
            {
                state = RegularCustomerBehaviourData.State.JustSpawned,
                checkoutActiveArea = checkoutActiveArea.bounds,
                finalDestination = finalPoint,
                preferredIngredientId = GetPreferredIngredientId(),
                thinkingTimer = customersConfig.GetRandomRegularCustomerThinkingDelay(),
                currentlyOccupiedSlotId = -1
            };

            float speed = customersConfig.GetRandomRegularCustomerMovementSpeed();

            RegularCustomerBehaviour behaviour = new RegularCustomerBehaviour(data, GetCheckoutSlot, OnBehaviourComplete);
            customer.Init(startPoint, Quaternion.identity, transform, speed,
                behaviour, OnCustomerReachedFinalDestination);

            spawnedCustomersData.Add(customer, new CustomerRecord(behaviour, data));
        }

        private int GetPreferredIngredientId()
        {
            return Game.CurrentSushiGameService.CustomersPreferences.GetPreferredIngredientId();
        }
        
        private Rarity GetRandomPreferredRarity()
        {
            return Game.CurrentSushiGameService.CustomersPreferences.GetRandomPreferredRecipeRarity();
        }

        /// <summary>
        /// While the cooldown runs, every request gets null. Otherwise the first unoccupied slot
        /// with a dish ready is returned and the cooldown restarts. Of several customers asking
        /// within one interval, only one gets a slot. A null result leaves the cooldown as it was.
        /// </summary>
        private SushiCheckoutSlot GetCheckoutSlot()
        {
            if (tryPickupDishCooldownTimer > 0.0f)
            {
                return null;
            }

            foreach (SushiCheckoutSlot sushiCheckoutSlot in CheckoutStand.RegularCheckoutSlots)
            {
                if (!sushiCheckoutSlot.IsOccupied && AnyDishAvailableForPickup(sushiCheckoutSlot))
                {
                    tryPickupDishCooldownTimer = customersConfig.RegularCustomerOrderCollectAttemptInterval;
                    return sushiCheckoutSlot;
                }
            }

            return null;
        }
        
        private bool AnyDishAvailableForPickup(SushiCheckoutSlot sushiCheckoutSlot)
        {
            // A slot qualifies when some spawn point group is locked for a dish and at least one
            // of its points holds a spawned object.
            return sushiCheckoutSlot.SlotSpawnPoints.Any(x => x.IsDishLocked && x.spawnPoints.Any(sp => sp.spawn != null));
        }

        /// <summary>
        /// Every array holds one entry per customer, at matching indices. servingCollectUnlockTime
        /// holds the pickup cooldown.
        /// </summary>
        [Serializable]
        private class SaveData : ISushiCustomersControllerSaveData
        {
            public float servingCollectUnlockTime;
            public float[] speeds;
            public string[] prefabIds;
            public Vector3[] positions;
            public Quaternion[] rotations;
            public RegularCustomerBehaviourData[] behavioursData;
        }

        /// <summary>
        /// Keeps the data object that was handed to the behaviour, and Save writes this object.
        /// </summary>
        public class CustomerRecord
        {
            public readonly RegularCustomerBehaviour behaviour;
            public readonly RegularCustomerBehaviourData data;

            public CustomerRecord(RegularCustomerBehaviour behaviour, RegularCustomerBehaviourData data)
            {
                this.behaviour = behaviour;
                this.data = data;
            }

        }
    }
}
