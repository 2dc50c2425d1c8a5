/*
 * Tracks sushi customer orders from creation to outcome. allOrders holds every order by its unique
 * id. activeOrders holds the Pending and Active ones, which the per-frame coroutine checks for
 * timeouts. availableOrders is the pool of order templates whose sets are unlocked. Callers move
 * an order by id through creation, SetOrderPending and SetOrderActive, then serving, declining,
 * rerolling or expiry, and each step raises its event. Saving writes the order array plus the
 * pool's template ids, and Load rebuilds everything and reattaches template data from
 * configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Configuration;
using Initialization;
using Newtonsoft.Json;
using Sushi.Configuration;
using LanleTix;

namespace Sushi
{
    public class SushiOrderManager : IInitializable, ISaveable
    {
        public event Action<int> OrderCreated;
        public event Action<int> OrderPending;
        public event Action<int> OrderActivated;
        public event Action<int> OrderExpired;
        public event Action<int> OrderDeclined;
        public event Action<int> OrderRerolled;
        public event Action<int> OrderServed;

        /// <summary>
        /// Keeps finished, declined and expired orders too. Only a reroll removes an entry, and it
        /// re-adds the same id at once.
        /// </summary>
        private readonly Dictionary<int, SushiOrder> allOrders = new Dictionary<int, SushiOrder>();
        /// <summary>
        /// Orders enter only through SetOrderPending, RerollOrder or Load. SetOrderActive does not
        /// add them, so an order is timed only if it passed through Pending or was loaded.
        /// </summary>
        private readonly List<SushiOrder> activeOrders = new List<SushiOrder>();
        private List<SushiOrderData> availableOrders = new List<SushiOrderData>();

        private UnityEngine.Coroutine updateRoutine;

        private float CurrentDayTime => Game.CurrentSushiGameService.SushiTime.DayRealtimeSeconds;
        private float TimeToAcceptOrder => Game.Configurations.Sushi.Orders.TimeToAcceptOrder;

        /// <summary>
        /// Only template ids are saved; Load turns them back into configuration objects.
        /// </summary>
        private List<int> GetAvailableOrderIds() =>
            availableOrders.Select((SushiOrderData availableOrder) => availableOrder.UniqueId).ToList();

        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;
        public bool Initialized { get; private set; }

        public ISavePack SaveYourself()
        {
            SaveData saveData = new SaveData
            {
                allOrders = allOrders.Values.ToArray(),
                availableOrdersIds = GetAvailableOrderIds()
            };

            return saveData;
        }

        /// <summary>
        /// All three collections are cleared first, so a load fully replaces the current state.
        /// </summary>
        private void Load(SaveData saveData)
        {
            allOrders.Clear();
            activeOrders.Clear();
            availableOrders.Clear();

            foreach (SushiOrder openedRestaurantOrder in saveData.allOrders)
            {
                // TryAdd keeps the first order when the save holds a duplicate id.
                allOrders.TryAdd(openedRestaurantOrder.OrderUniqueId, openedRestaurantOrder);
            }

            SushiOrdersConfiguration ordersConfig = Game.Configurations.Sushi.Orders;

            if (saveData.availableOrdersIds != null)
            {
                foreach (int availableOrderId in saveData.availableOrdersIds)
                {
                    // A saved id that the configuration no longer knows is skipped.
                    SushiOrderData availableOrder = ordersConfig.GetOrder(availableOrderId);
                    if (availableOrder != null)
                    {
                        availableOrders.Add(availableOrder);
                    }
                }
            }

            foreach (SushiOrder sushiOrder in allOrders.Values)
            {
                // Data is not serialized, so each order gets its template again from configuration
                // by DataUniqueId.
                SushiOrderData sushiOrderData = ordersConfig.GetOrder(sushiOrder.DataUniqueId);
                if (sushiOrderData != null)
                {
                    sushiOrder.Data = sushiOrderData;
                }
                else
                {
                    // When the template id is no longer in configuration, a random template is
                    // attached, while DataUniqueId keeps the old value.
                    sushiOrder.Data = ordersConfig.Orders.RandomElement();
                }

                // Only Pending and Active orders resume timing after a load.
                if (sushiOrder.CurrentState == SushiOrderState.Active ||
                    sushiOrder.CurrentState == SushiOrderState.Pending)
                {
                    activeOrders.Add(sushiOrder);
                }
            }
        }

        /// <summary>
        /// Runs after all saves are loaded, through SaveData. It rebuilds the pool only when none
        /// of the saved ids survived or none were saved.
        /// </summary>
        public void HandleAfterLoadAll()
        {
            if (availableOrders.Count <= 0)
            {
                PrepareAvailableOrders();
            }
        }

        /// <summary>
        /// Registers for saving and starts the coroutine that calls Update every frame.
        /// </summary>
        public void Initialize(Action initialized)
        {
            Game.SaveLoadManager.RegisterToSaveAsUnique(this);
            updateRoutine = Game.Coroutines.StartCoroutine(UpdateRoutine());
            Initialized = true;
        }

        /// <summary>
        /// Stops the coroutine started in Initialize and clears the order collections; the template
        /// pool is left as it is.
        /// </summary>
        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            activeOrders.Clear();
            allOrders.Clear();
            Game.Coroutines.StopCoroutine(updateRoutine);
            updateRoutine = null;
            Initialized = false;
        }

        /// <summary>
        /// Rebuilds the pool from every configured order whose set is unlocked in the current
        /// recipes.
        /// </summary>
        public void PrepareAvailableOrders()
        {
            availableOrders.Clear();
            SushiOrdersConfiguration ordersConfig = Game.Configurations.Sushi.Orders;
            foreach (SushiOrderData configOrder in ordersConfig.Orders)
            {
                if (Game.CurrentSushiGameService.Recipes.IsUnlocked(configOrder.Set))
                {
                    availableOrders.Add(configOrder);
                }
            }
        }

        private IEnumerator UpdateRoutine()
        {
            while (true)
            {
                Update();
                yield return null;
            }
        }

        /// <summary>
        /// The result is a lazy query, so it reads activeOrders when enumerated, not when this
        /// method is called.
        /// </summary>
        public IEnumerable<int> GetActiveOrders()
        {
            return activeOrders.Select(x => x.OrderUniqueId);
        }
        
        public IEnumerable<int> GetExpiredOrders()
        {
            return allOrders.Values.Where(x => x.CurrentState == SushiOrderState.Expired).Select(x=>x.OrderUniqueId);
        }

        public bool TryGetOrderState(int orderUniqueId, out SushiOrderState result)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                result = order.CurrentState;
                return true;
            }

            result = SushiOrderState.Unknown;
            return false;
        }

        public bool TryGetOrderData(int orderUniqueId, out SushiOrderData result)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                result = order.Data;
                return true;
            }

            result = null;
            return false;
        }

        public bool TryGetOrderDuration(int orderUniqueId, out float duration)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                // Uses the stored times whatever the state, unlike GetOrderCompletionTime, which
                // answers only for ended orders.
                duration = order.EndTime - order.StartTime;
                return true;
            }

            duration = 0f;
            return false;
        }

        bool TryGetOrder(int orderUniqueId, out SushiOrder result)
        {
            return allOrders.TryGetValue(orderUniqueId, out result);
        }

        public bool CanCreateOrderWithUnlockedSet()
        {
            return availableOrders.Count > 0;
        }
        
        /// <summary>
        /// Precondition: CanCreateOrderWithUnlockedSet is true. The new id is one above the largest
        /// key, or 0 when there are none; keys 0, 1 and 5 give 6. The order starts as
        /// AwaitingCustomer and is not timed until SetOrderPending.
        /// </summary>
        public int CreateRandomOrderWithUnlockedSet()
        {
            SushiOrderData sushiOrderData = availableOrders.RandomElement();
            SushiOrder order = new SushiOrder(
                allOrders.Count > 0 ? allOrders.Keys.Max() + 1 : 0, sushiOrderData.UniqueId);
            order.Data = sushiOrderData;
            allOrders.Add(order.OrderUniqueId, order);
            OrderCreated?.Invoke(order.OrderUniqueId);

            return order.OrderUniqueId;
        }

        /// <summary>
        /// Needs the NotToday perk unlocked and, outside sandbox mode, still usable today, plus an
        /// Active order. It does not check whether another template exists, which RerollOrder also
        /// requires.
        /// </summary>
        public bool CanRerollOrder(int orderUniqueId)
        {
            if (!SkillSystem.TryGetPerkUnlockedStatic(out NotToday notTodayPerk) || 
                (!GameManager.Me.IsSandboxMode && !notTodayPerk.CanBeUse))
            {
                return false;
            }

            if (!TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                return false;
            }

            return order.CurrentState == SushiOrderState.Active;
        }

        public int GetAvailableRerollsCount()
        {
            if (SkillSystem.TryGetPerkUnlockedStatic(out NotToday notTodayPerk))
            {
                return notTodayPerk.UsageLeft;
            }

            return 0;
        }

        public void RerollOrder(int orderUniqueId)
        {
            // An unknown id is ignored silently, while a wrong state or an unavailable perk
            // throws.
            if (!TryGetOrder(orderUniqueId, out SushiOrder oldOrder))
            {
                return;
            }

            if (oldOrder.CurrentState != SushiOrderState.Active)
            {
                throw new InvalidOperationException("Can't reroll order if not active!");
            }
            
            if (!SkillSystem.TryGetPerkUnlockedStatic(out NotToday notTodayPerk) || 
                (!GameManager.Me.IsSandboxMode && !notTodayPerk.CanBeUse))
            {
                throw new InvalidOperationException("Can't reroll order because perk is not unlocked or is used for today.");
            }

            List<SushiOrderData> possibleOrders = new List<SushiOrderData>(availableOrders);
            // Excludes the order's current template so the reroll always changes the dish.
            possibleOrders.RemoveAll(x => x.UniqueId == oldOrder.DataUniqueId);
            
            if (possibleOrders.Count < 1)
            {
                throw new InvalidOperationException("Can't reroll order if only one order template is available!");
            }

            // The perk is used only after every check has passed, so a throwing call never
            // consumes a use; sandbox mode never consumes one.
            if (!GameManager.Me.IsSandboxMode)
            {
                notTodayPerk.Use();
            }

            SushiOrderData orderData = possibleOrders.RandomElement();
            // The replacement keeps the old order id, so listeners holding that id keep tracking
            // it.
            SushiOrder newOrder = new SushiOrder(oldOrder.OrderUniqueId,orderData.UniqueId);
            newOrder.Data = orderData;
            allOrders.Remove(oldOrder.OrderUniqueId);
            activeOrders.Remove(oldOrder);
            allOrders.Add(newOrder.OrderUniqueId, newOrder);
            activeOrders.Add(newOrder);
            // The replacement is activated now, so its timer restarts from the full duration.
            newOrder.ActivateOrder(CurrentDayTime);
            OrderRerolled?.Invoke(oldOrder.OrderUniqueId);
        }

        /// <summary>
        /// Only sets StartTime and the state; the current state is not checked, and the order is
        /// not added to activeOrders.
        /// </summary>
        public void SetOrderActive(int orderUniqueId)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                order.ActivateOrder(CurrentDayTime);
                OrderActivated?.Invoke(orderUniqueId);
            }
        }

        public void SetOrderDeclined(int orderUniqueId)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                order.DeclineOrder(CurrentDayTime);
                activeOrders.Remove(order);
                OrderDeclined?.Invoke(orderUniqueId);
            }
        }

        /// <summary>
        /// AppearanceTime starts the TimeToAcceptOrder countdown read by GetOrderRemainingTime.
        /// </summary>
        public void SetOrderPending(int orderUniqueId)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                order.SetPending(CurrentDayTime);
                activeOrders.Add(order);
                OrderPending?.Invoke(orderUniqueId);
            }
        }

        public float GetOrderRemainingTime(int orderUniqueId)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                return GetOrderRemainingTime(order);
            }

            return 0f;
        }
        
        /// <summary>
        /// Active orders get the template's BaseTime plus the BePatient percentage; BaseTime 60
        /// with an addition of 0.25 gives 75. Pending orders get the acceptance window, and any
        /// other state gets 0.
        /// </summary>
        public float GetOrderMaxDuration(int orderUniqueId)
        {
            if (!TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                return 0f;
            }

            if (order.CurrentState == SushiOrderState.Active)
            {
                float additionalTime = 0f;
                if (SkillSystem.TryGetPerkUnlockedStatic(out BePatient bePatient))
                {
                    additionalTime = order.Data.BaseTime * bePatient.OrderTimePercentageAddition;
                }

                return order.Data.BaseTime + additionalTime;
            }

            if (order.CurrentState == SushiOrderState.Pending)
            {
                return TimeToAcceptOrder;
            }

            return 0f;
        }

        /// <summary>
        /// For Active orders the result is BaseTime + StartTime - now + the perk bonus. BaseTime
        /// 60, started at 100, now 130 and a 0.25 bonus give 60 + 100 - 130 + 15 = 45. For Pending
        /// orders it is AppearanceTime + TimeToAcceptOrder - now, so appeared 200, window 20 and
        /// now 215 give 5. Both can go negative once time runs out.
        /// </summary>
        private float GetOrderRemainingTime(SushiOrder order)
        {
            if (order.CurrentState == SushiOrderState.Active)
            {
                float additionalTime = 0f;
                if (SkillSystem.TryGetPerkUnlockedStatic(out BePatient bePatient))
                {
                    additionalTime = order.Data.BaseTime * bePatient.OrderTimePercentageAddition;
                }

                return order.Data.BaseTime + order.StartTime - CurrentDayTime + additionalTime;
            }

            if (order.CurrentState == SushiOrderState.Pending)
            {
                return order.AppearanceTime + TimeToAcceptOrder - CurrentDayTime;
            }

            return 0f;
        }

        /// <summary>
        /// Declined orders also have an EndTime but return 0 here, as do unknown ids.
        /// </summary>
        public float GetOrderCompletionTime(int orderId)
        {
            if (TryGetOrder(orderId, out SushiOrder order))
            {
                if (order.CurrentState == SushiOrderState.Finished ||
                    order.CurrentState == SushiOrderState.Expired)
                {
                    return order.EndTime - order.StartTime;
                }
            }

            return 0.0f;
        }

        public void SetOrderServed(int orderUniqueId)
        {
            if (TryGetOrder(orderUniqueId, out SushiOrder order))
            {
                order.FinishOrder(CurrentDayTime);
                activeOrders.Remove(order);
                OrderServed?.Invoke(orderUniqueId);
            }
        }
        
        /// <summary>
        /// Does nothing while the day time limit is off, so no order expires then. Active orders
        /// that run out expire, Pending ones are declined, and any other state is just dropped from
        /// the list.
        /// </summary>
        void Update()
        {
            if(!Game.CurrentSushiGameService.SushiTime.TimeLimitEnabled)
                return;

            // Walks backwards because entries are removed during the loop.
            for (int i = activeOrders.Count - 1; i >= 0; i--)
            {
                SushiOrder order = activeOrders[i];
                if (GetOrderRemainingTime(order) <= 0f)
                {
                    if (order.CurrentState == SushiOrderState.Active)
                    {
                        activeOrders.RemoveAt(i);
                        order.ExpireOrder(CurrentDayTime);
                        OrderExpired?.Invoke(order.OrderUniqueId);
                    }
                    else if (order.CurrentState == SushiOrderState.Pending)
                    {
                        // SetOrderDeclined removes the order from activeOrders itself, taking out
                        // entry i, so the backward loop stays in step.
                        SetOrderDeclined(order.OrderUniqueId);
                    }
                    else
                    {
                        activeOrders.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Has no binary part; after loading it hands itself to the current service's order
        /// manager, and the second hook lets that manager refill the template pool.
        /// </summary>
        [Serializable]
        class SaveData : ISavePack, ILoadActionsHandler
        {
            public SushiOrder[] allOrders;
            public List<int> availableOrdersIds;

            /// <summary>
            /// Returning false means there is no binary block to write.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;

                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {

            }

            public void BeforeSave()
            {
            }

            public void AfterLoad()
            {
                Game.CurrentSushiGameService.Orders.Load(this);
            }

            public void HandleAfterLoadAll()
            {
                Game.CurrentSushiGameService.Orders.HandleAfterLoadAll();
            }
        }

        /// <summary>
        /// JsonProperty lets Newtonsoft.Json write the private setters on load. Data is ignored in
        /// JSON and reattached by Load.
        /// </summary>
        [Serializable]
        class SushiOrder
        {
            [JsonProperty]
            public int OrderUniqueId { get; private set; }
            [JsonProperty]
            public int DataUniqueId { get; private set; }

            [JsonIgnore]
            public SushiOrderData Data { get; set; }

            [JsonProperty]
            public SushiOrderState CurrentState { get; set; }
            [JsonProperty]
            public float AppearanceTime { get; set; }
            [JsonProperty]
            public float StartTime { get; set; }
            [JsonProperty]
            public float EndTime { get; set; }

            public SushiOrder()
            {

            }
            
            public SushiOrder(int orderUniqueId, int dataUniqueId)
            {
                OrderUniqueId = orderUniqueId;
                DataUniqueId = dataUniqueId;
                // New orders start as AwaitingCustomer, before any time is recorded.
                CurrentState = SushiOrderState.AwaitingCustomer;
            }

            /// <summary>
            /// Each transition records just one time stamp: StartTime here, EndTime for decline,
            /// finish and expiry, and AppearanceTime for pending.
            /// </summary>
            public void ActivateOrder(float startTime)
            {
                StartTime = startTime;
                CurrentState = SushiOrderState.Active;
            }

            public void DeclineOrder(float endTime)
            {
                EndTime = endTime;
                CurrentState = SushiOrderState.Declined;
            }

            public void FinishOrder(float endTime)
            {
                EndTime = endTime;
                CurrentState = SushiOrderState.Finished;
            }

            public void ExpireOrder(float endTime)
            {
                EndTime = endTime;
                CurrentState = SushiOrderState.Expired;
            }

            public void SetPending(float appearanceTime)
            {
                AppearanceTime = appearanceTime;
                CurrentState = SushiOrderState.Pending;
            }
        }
    }
}
