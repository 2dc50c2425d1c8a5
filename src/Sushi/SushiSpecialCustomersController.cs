/*
 * Runs the special customers, each tied to one special checkout slot and one order. A customer may
 * spawn on any unpaused in-game frame during the Regular phase. One is spawned when a special slot
 * is unoccupied with nothing on it and the order service can build an order from the unlocked set.
 * That customer gets a new random order and is sent to the slot. Save stores customers as parallel
 * arrays plus each target slot's id, and Load rebuilds them by resolving the slot again from that
 * id.
 */
using Sushi.Configuration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using LanleTix.WILinq;

namespace Sushi
{
    public sealed class SushiSpecialCustomersController : SushiCustomersController<SushiSpecialCustomersController.CustomerRecord>
    {
        /// <summary>
        /// Filled lazily through CheckoutStand.
        /// </summary>
        private SushiCheckoutStand checkoutStand;
        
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
        
        public bool AnyCustomerWaitingOrReacting()
        {
            foreach (KeyValuePair<SushiCustomer, CustomerRecord> customerData in spawnedCustomersData)
            {
                if (!CustomerWaitingOrReacting(customerData.Value.data))
                {
                    return false;
                }
            }

            return true;
        }

        private bool CustomerWaitingOrReacting(SpecialCustomerBehaviourData behaviourData)
        {
            SpecialCustomerBehaviourData.State customerState = behaviourData.currentState;
            if (customerState is SpecialCustomerBehaviourData.State.ReactingToOrder or
                SpecialCustomerBehaviourData.State.WaitingForOrder or
                SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance)
            {
                return false;
            }

            return true;
        }

        public override ISushiCustomersControllerSaveData Save()
        {
            // Values and Keys of the same unchanged Dictionary enumerate in matching order, so
            // every array lines up by customer index.
            Dictionary<SushiCustomer, CustomerRecord>.ValueCollection allCustomers = spawnedCustomersData.Values;

            // The slot object itself is not saved. Its UniqueId is stored so that Load can find
            // the slot again.
            return new SaveData
            {
                prefabIds = spawnedCustomersData.Keys.Select(x => x.PrefabId).ToArray(),
                positions = spawnedCustomersData.Keys.Select(x => x.transform.position).ToArray(),
                rotations = spawnedCustomersData.Keys.Select(x => x.transform.rotation).ToArray(),
                behavioursData = allCustomers.Select(x => x.data).ToArray(),
                checkoutSlotsUniqueIds = allCustomers.Select(x => x.data.targetCheckoutSlot.UniqueId).ToArray(),
                movementSpeeds = spawnedCustomersData.Keys.Select(x => x.MovementSpeed).ToArray()
            };
        }

        /// <summary>
        /// The type and shape checks both run before CleanupExistingCustomers, so a rejected save
        /// leaves the current customers in place.
        /// </summary>
        public override void Load(ISushiCustomersControllerSaveData data)
        {
            if (data == null || (!IsSaveDataTypeValid(data)))
            {
                return;
            }

            SaveData saveData = (SaveData)data;

            if (!IsSaveValid(saveData))
            {
                return;
            }

            CleanupExistingCustomers();

            // After the size check, every array has this length.
            int npcsCount = saveData.positions.Length;
            for (int npcIndex = 0; npcIndex < npcsCount; npcIndex++)
            {
                LoadNpc(saveData, npcIndex);
            }
        }

        /// <summary>
        /// The slot lookup happens before anything is built. If it fails, only this customer is
        /// skipped and the loop goes on.
        /// </summary>
        private void LoadNpc(SaveData saveData, int npcIndex)
        {
            int checkoutSlotUniqueId = saveData.checkoutSlotsUniqueIds[npcIndex];
            string prefabId = saveData.prefabIds[npcIndex];
            Vector3 position = saveData.positions[npcIndex];
            Quaternion rotation = saveData.rotations[npcIndex];
            SpecialCustomerBehaviourData behaviourData = saveData.behavioursData[npcIndex];
            float speed = saveData.movementSpeeds[npcIndex];

            if (!TryGetCheckoutSlot(checkoutSlotUniqueId, out SushiCheckoutSlot checkoutSlot))
            {
                return;
            }

            // Replaces the slot reference from the saved data with the live slot found by id.
            behaviourData.targetCheckoutSlot = checkoutSlot;

            SushiCustomer customer = GetCustomer(prefabId, customersProvider);
            InitCustomer(customer, behaviourData, position, rotation, speed);
        }
        
        private static bool IsSaveValid(SaveData data)
        {
            // The null checks run first because the size check reads every array's Length.
            return AreCollectionsNonNull(data) && AreCollectionSizesValid(data);
        }

        private static bool IsSaveDataTypeValid(ISushiCustomersControllerSaveData data)
        {
            bool validType = data is SaveData;
            if (!validType)
            {
                Debug.LogError(
                    $"Tried to load {nameof(SushiSpecialCustomersController)} " +
                    $"with data of type {data.GetType().FullName}. This is not allowed and no loading will occur.");
            }

            return validType;
        }

        private static bool AreCollectionsNonNull(SaveData saveData)
        {
            bool isNull = saveData.behavioursData == null || saveData.prefabIds == null ||
                          saveData.positions == null || saveData.rotations == null ||
                          saveData.checkoutSlotsUniqueIds == null || saveData.movementSpeeds == null;
            if (isNull)
            {
                Debug.LogError(
                    $"Error occurred during load of {nameof(SushiSpecialCustomersController)}. Some Save collections are null! Will not load NPCs.");
            }

            return !isNull;
        }

        private static bool AreCollectionSizesValid(SaveData saveData)
        {
            // Example: lengths 3, 3, 3, 3, 2, 3 give min 2 and max 3, so nothing loads. Equal
            // lengths pass, including all zero.
            int min = new[]
                {
                    saveData.prefabIds.Length, saveData.positions.Length, saveData.rotations.Length,
                    saveData.behavioursData.Length, saveData.checkoutSlotsUniqueIds.Length,
                    saveData.movementSpeeds.Length
                }
                .Min();
            int max = new[]
            {
                saveData.prefabIds.Length, saveData.positions.Length, saveData.rotations.Length,
                saveData.behavioursData.Length, saveData.checkoutSlotsUniqueIds.Length,
                saveData.movementSpeeds.Length
            }.Max();
            if (min != max)
            {
                Debug.LogError($"Error occurred during load of {nameof(SushiSpecialCustomersController)}. " +
                               $"Save collections are of different size (min={min}, max={max})! " +
                               $"Will not load NPCs.");
                return false;
            }

            return true;
        }
        
        private bool TryGetCheckoutSlot(int slotUniqueId, out SushiCheckoutSlot slot)
        {
            // Only special slots are searched, so an id belonging to a regular slot is never
            // matched here.
            slot = CheckoutStand.SpecialCheckoutSlots.FirstOrDefault(x => x.UniqueId == slotUniqueId);
            if (slot == null)
            {
                Debug.LogError($"Failed to find {nameof(SushiCheckoutSlot)} of id {slotUniqueId}. " +
                               $"One NPC will not be loaded");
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

        private void Update()
        {
            // There is no spawn timer. Every frame that meets all the conditions spawns one
            // customer, so the spawn rate follows how quickly slots free up.
            if (GameManager.Paused || !GameManager.DuringGame)
            {
                return;
            }

            SushiCheckoutSlot emptySlot = GetEmptySlot();
            // GetEmptySlot runs first and the order check last, so the order service is only asked
            // when a slot is free and the phase is right.
            if (emptySlot != null && IsCorrectDayPhase() && CanCreateOrderForCustomer())
            {
                SpawnSpecialCustomer(emptySlot);
            }
        }

        /// <summary>
        /// Requires that the time manager is initialized, that the phase is Regular and that the
        /// phase's time limit has not been reached.
        /// </summary>
        private bool IsCorrectDayPhase()
        {
            SushiTimeManager globalTimeManager = Game.CurrentSushiGameService.SushiTime;
            return globalTimeManager.Initialized &&
                   globalTimeManager.CurrentPhase == SushiDayPhase.Regular &&
                   !globalTimeManager.CurrentDayPhaseReachedTimeLimited();
        }

        private bool CanCreateOrderForCustomer()
        {
            return Game.CurrentSushiGameService.Orders.CanCreateOrderWithUnlockedSet();
        }

        private void SpawnSpecialCustomer(SushiCheckoutSlot sushiCheckoutSlot)
        {
            (Vector3 startPoint, Vector3 finalPoint) = customersProvider.GetRandomMovementSetup();
            // The order is created here, before a customer is taken from the provider, and the
            // behaviour data keeps the returned order id.
            SpecialCustomerBehaviourData behaviourData = new()
            {
                currentState = SpecialCustomerBehaviourData.State.ApproachingCheckout,
                assignedOrderUniqueId = Game.CurrentSushiGameService.Orders.CreateRandomOrderWithUnlockedSet(),
                targetCheckoutSlot = sushiCheckoutSlot,
                finalDestination = finalPoint,
                reactToOrderTimer = customersConfig.ReactToOrderTime,
            };

            SushiCustomer customer = customersProvider.GetRandomCustomer();

            float speed = customersConfig.GetRandomSpecialCustomerMovementSpeed();

            InitCustomer(customer, behaviourData, startPoint, Quaternion.identity, speed);
        }

        /// <summary>
        /// Used by both spawning and loading. The behaviour's completion callback and the
        /// customer's own final-destination callback both end in DisposeCustomer for this customer.
        /// The lambda captures the customer so the right instance is disposed.
        /// </summary>
        private void InitCustomer(SushiCustomer customer, SpecialCustomerBehaviourData data, Vector3 position, Quaternion rotation, float movementSpeed)
        {
            SpecialCustomerBehaviour behaviour =
                new SpecialCustomerBehaviour(data, () => OnCustomerReachedFinalDestination(customer));
            customer.Init(position, rotation, transform, movementSpeed, behaviour,
                DisposeCustomer);
            spawnedCustomersData.Add(customer, new CustomerRecord(behaviour, data));
        }
        
        private void OnCustomerReachedFinalDestination(SushiCustomer customer)
        {
            DisposeCustomer(customer);
        }

        /// <summary>
        /// Returns the first special slot that is unoccupied and whose spawn points all hold
        /// nothing. A slot with no spawn points counts as empty, because All is true on an empty
        /// sequence.
        /// </summary>
        private SushiCheckoutSlot GetEmptySlot()
        {
            foreach (SushiCheckoutSlot sushiCheckoutSlot in CheckoutStand.SpecialCheckoutSlots.ToStructEnumerator())
            {
                if (!sushiCheckoutSlot.IsOccupied)
                {
                    if (sushiCheckoutSlot.SlotSpawnPoints.All(x => x.spawn == null))
                    {
                        return sushiCheckoutSlot;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Every array holds one entry per customer, at matching indices.
        /// </summary>
        private class SaveData : ISushiCustomersControllerSaveData
        {
            public string[] prefabIds;
            public Vector3[] positions;
            public Quaternion[] rotations;
            public SpecialCustomerBehaviourData[] behavioursData;
            public int[] checkoutSlotsUniqueIds;
            public float[] movementSpeeds;
        }

        /// <summary>
        /// Pairs a behaviour with the data object it was built from. Save reads the data, and phase
        /// changes go to the behaviour.
        /// </summary>
        public class CustomerRecord
        {
            public readonly SpecialCustomerBehaviour behaviour;
            public readonly SpecialCustomerBehaviourData data;

            public CustomerRecord(SpecialCustomerBehaviour behaviour, SpecialCustomerBehaviourData data)
            {
                this.behaviour = behaviour;
                this.data = data;
            }

        }
    }
}
