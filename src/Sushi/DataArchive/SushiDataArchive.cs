/*
 * Keeps a per-day history for the sushi mode and saves it through the save/load manager. During a
 * day it collects the unique ids of created orders and the ids of served regular dishes. When the
 * day-ending process starts, it builds a DayData record for the current day from money, experience
 * and those ids, appends it, and clears the collectors. Initialize registers for saving and hooks
 * three events, and Deinitialize undoes them; each first asserts the opposite initialized state.
 * The save pack handles loading by writing its lists back onto the archive of the current sushi
 * game service.
 */
using System.Collections.Generic;
using Initialization;
using Newtonsoft.Json;
using WI;

namespace Sushi.DataArchive
{
    public class SushiDataArchive : IInitializable, ISaveable
    {
        [System.Serializable]
        public class SavePack : ISavePack
        {
            public List<DayData> dayDataCollection;
            public List<int> collectedOrderUniqueIds;
            public List<int> collectedRegularDishesIds;

            public SavePack Set(SushiDataArchive dataArchive)
            {
                // These assignments copy references to the archive's own lists, not their
                // contents, so later changes made before serialization appear in the saved data.
                dayDataCollection = dataArchive.dayDataCollection;
                collectedOrderUniqueIds = dataArchive.collectedOrderUniqueIds;
                collectedRegularDishesIds = dataArchive.collectedRegularDishesIds;
                return this;
            }
            
            /// <summary>
            /// Returns false with a null payload; this pack keeps all of its data in the serialized
            /// fields.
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

            public void AfterLoad()
            {
                // Writes into the archive reached through the game service rather than the
                // instance the pack came from, so that service must already hold its archive when
                // loading.
                Game.CurrentSushiGameService.DataArchive.dayDataCollection = dayDataCollection;
                Game.CurrentSushiGameService.DataArchive.collectedOrderUniqueIds = collectedOrderUniqueIds;
                Game.CurrentSushiGameService.DataArchive.collectedRegularDishesIds = collectedRegularDishesIds;
            }
        }

        public bool Initialized { get; private set; }
        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        private List<DayData> dayDataCollection = new List<DayData>();
        private List<int> collectedOrderUniqueIds = new List<int>();
        private List<int> collectedRegularDishesIds = new List<int>();

        public void Initialize(System.Action initialized)
        {
            this.AssertNotInitialized();
            
            Game.SaveLoadManager.RegisterToSaveAsUnique(this);

            Game.CurrentSushiGameService.DayFlow.StartDayEndingProcess += DayFlowOnStartDayEndingProcess;

            Game.CurrentSushiGameService.DishServe.RegularDishServed += DishServeOnRegularDishServed;

            Game.CurrentSushiGameService.Orders.OrderCreated += SushiOrderManagerOnOrderCreated;

            Initialized = true;

            initialized?.Invoke();
        }

        public virtual void Deinitialize()
        {
            this.AssertInitialized();
            
            Game.SaveLoadManager.UnregisterFromSave(this);

            Game.CurrentSushiGameService.DayFlow.StartDayEndingProcess -= DayFlowOnStartDayEndingProcess;

            Game.CurrentSushiGameService.DishServe.RegularDishServed -= DishServeOnRegularDishServed;

            Game.CurrentSushiGameService.Orders.OrderCreated -= SushiOrderManagerOnOrderCreated;

            Initialized = false;
        }
        
        public ISavePack SaveYourself()
        {
            return new SavePack().Set(this);
        }

        public DayData GetDayData(int day)
        {
            // Returns null when no record has that day; if several records share a day, the first
            // one added is returned.
            return dayDataCollection.Find(x => x.Day == day);
        }

        private void DayFlowOnStartDayEndingProcess()
        {
            dayDataCollection.Add(CreateCurrentDayData());
        }

        private DayData CreateCurrentDayData()
        {
            return new DayData(Game.CurrentSushiGameService.SushiTime.CurrentDay, GetMoneyDayData(), GetDayExpData(), GetDayDishesData ());
        }

        private DayMoneyData GetMoneyDayData()
        {
            float income = PlayerStats.Me.GetDailyCashByType(PlayerStats.IncomeTypes);
            float expenses = PlayerStats.Me.GetDailyCashByType(PlayerStats.ExpenseTypes) + PlayerStats.Me.GetDailyCashByType(PlayerStats.CashType.DUMMY);
            
            return new DayMoneyData(PlayerStats.Me.Cash, income, expenses);
        }

        private DayExpData GetDayExpData()
        {
            int previousDay = Game.CurrentSushiGameService.SushiTime.CurrentDay - 1;
            int totalExp = Game.CurrentSushiGameService.PlayerStats.TotalExp;
            // A missing previous-day record gives 0. For example, a total of 350 with no record
            // for the day before gives 350 gained, and a previous total of 200 gives 150.
            int previousTotalExp = dayDataCollection.Find(x => x.Day == previousDay)?.Exp.TotalExp ?? 0;
            int expGained = totalExp - previousTotalExp;
            return new DayExpData(totalExp, expGained);
        }

        private DayDishesData GetDayDishesData()
        {
            // DayDishesData copies these lists, so clearing them afterwards starts the next day's
            // collection without emptying the stored record.
            var dayDishesData = new DayDishesData(collectedOrderUniqueIds, collectedRegularDishesIds);
            collectedOrderUniqueIds.Clear();
            collectedRegularDishesIds.Clear();
            return dayDishesData;
        }
        
        private void SushiOrderManagerOnOrderCreated(int orderId)
        {
            // Ids are collected when orders are created, not when they are served, so the record
            // lists every order of the day whatever its outcome.
            collectedOrderUniqueIds.Add(orderId);
        }

        private void DishServeOnRegularDishServed(RegularDishServeResult regularDishServeResult)
        {
            collectedRegularDishesIds.Add(regularDishServeResult.DishId);
        }
    }
}
