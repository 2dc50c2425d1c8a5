/*
 * Owns the baking mode's state and the sub-systems it depends on: saved data, event hubs for
 * kitchen equipment, shop, ranking, time, day flow, cake decoration phases and parcels. The
 * constructor creates all of them, but only those needing setup go through an initialization
 * queue. The service counts as initialized, and registers for saving, only once that queue reports
 * completion. Deinitialize tears the queued members down and unregisters from saving, and a nested
 * save pack swaps the BakingData object in and out by finding the service in the global registry.
 */
using Baking.Data;
using Initialization;
using Parcel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class BakingService : IGameService, IInitializable, ISaveable, IParcelsServiceOwner
    {
        #region Properties

        /// <summary>
        /// Returns true if the service has been initialized.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Replaced wholesale by BakingDataSaveable.AfterLoad, so a reference obtained before a
        /// load keeps pointing at the earlier object.
        /// </summary>
        public Data.BakingData Data { get; private set; }

        public GameplayFlow.BakingDayHashtags DayHashtags { get; private set; }
        public GameplayFlow.BakingSpecialOrders SpecialOrders { get; private set; }
        /// <summary>
        /// Mini-challenges controller.
        /// </summary>
        public GameplayFlow.BakingMiniChallenges MiniChallenges { get; private set; }

        public GameplayFlow.BakingCakeEvents CakeEvents { get; private set; }
        public GameplayFlow.BakingSmartphoneEvents SmartphoneEvents { get; private set; }
        public GameplayFlow.BakingDispensersEvents DispensersEvents { get; private set; }
        public GameplayFlow.BakingFigurinesDrawerEvents FigurinesDrawerEvents { get; private set; }
        public GameplayFlow.BakingProductSpawnerSpotEvents ProductSpawnerSpotsEvents { get; private set; }
        public GameplayFlow.BakingKneadingMachineEvents KneadingMachineEvents { get; private set; }
        public GameplayFlow.BakingOthersEvents OthersEvents { get; private set; }

        public BakingPlayerStats PlayerStats { get; private set; }

        public Baking.Phone.BakingMobileShop Shop { get; private set; }
        public Baking.Phone.BakingMobileShopCart ShopCart { get; private set; }
        public GameplayFlow.BakeryRanking BakeryRanking { get; private set; }

        public BakingContentUnlock ContentUnlock { get; private set; }

        /// <summary>
        /// Reference to the IGameService responsible for the game's time.
        /// </summary>
        public ITimeService Time => BakingTime;
        /// <summary>
        /// Time and DayFlow return the same objects as BakingTime and BakingDayFlow, seen through
        /// their service interfaces.
        /// </summary>
        public IDayFlowService DayFlow => BakingDayFlow;
        public BakingTimeManager BakingTime { get; private set; }
        public BakingDayFlowManager BakingDayFlow { get; private set; }
        public CakeDecorationPhasesManager CakeDecorationPhases { get; private set; }
        public ParcelsManager Parcels { get; private set; }

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        #endregion

        /// <summary>
        /// Everything is built eagerly, so controllers can reach OthersEvents and the other event
        /// hubs before Initialize finishes; Data and the event hubs are never queued for
        /// initialization.
        /// </summary>
        public BakingService()
        {
            Data = new Data.BakingData();
            SpecialOrders = new GameplayFlow.BakingSpecialOrders();
            DayHashtags = new GameplayFlow.BakingDayHashtags();
            MiniChallenges = new GameplayFlow.BakingMiniChallenges();
            CakeEvents = new GameplayFlow.BakingCakeEvents();
            SmartphoneEvents = new GameplayFlow.BakingSmartphoneEvents();
            DispensersEvents = new GameplayFlow.BakingDispensersEvents();
            FigurinesDrawerEvents = new GameplayFlow.BakingFigurinesDrawerEvents();
            ProductSpawnerSpotsEvents = new GameplayFlow.BakingProductSpawnerSpotEvents();
            KneadingMachineEvents = new GameplayFlow.BakingKneadingMachineEvents();
            OthersEvents = new GameplayFlow.BakingOthersEvents();
            PlayerStats = new BakingPlayerStats();
            Shop = new Phone.BakingMobileShop();
            ShopCart = new Phone.BakingMobileShopCart();
            BakeryRanking = new GameplayFlow.BakeryRanking();
            ContentUnlock = new BakingContentUnlock();
            BakingTime = new BakingTimeManager();
            BakingDayFlow = new BakingDayFlowManager();
            CakeDecorationPhases = new CakeDecorationPhasesManager();
            Parcels = new ParcelsManager();
        }

        #region Methods

        public void Initialize(Action initialized)
        {
            // Completion is reported through the callback given to InitializeAll, not when this
            // method returns, so callers must wait for initialized.
            InitializationQueue initializeQueue = new InitializationQueue();
            initializeQueue.Add(PlayerStats);
            initializeQueue.Add(this.DayHashtags);
            initializeQueue.Add(this.SpecialOrders);
            initializeQueue.Add(this.MiniChallenges);
            initializeQueue.Add(this.Shop);
            initializeQueue.Add(this.ShopCart);
            initializeQueue.Add(this.BakeryRanking);
            initializeQueue.Add(this.ContentUnlock);
            initializeQueue.Add(BakingTime);
            initializeQueue.Add(BakingDayFlow);
            initializeQueue.Add(CakeDecorationPhases);
            initializeQueue.Add(Parcels);

            // Registering for save and setting Initialized happen only here, so the save manager
            // never sees this service before its members are ready, and the caller's callback runs
            // last.
            initializeQueue.InitializeAll(() =>
            {
                Game.SaveLoadManager.RegisterToSave(this);

                Initialized = true;
                initialized?.Invoke();
            });
        }

        public void Deinitialize()
        {
            // Unregistering comes first, so the save manager stops reaching this service before
            // its members are torn down.
            Game.SaveLoadManager.UnregisterFromSave(this);
            PlayerStats.Deinitialize();
            this.DayHashtags.Deinitialize();
            this.SpecialOrders.Deinitialize();
            MiniChallenges.Deinitialize();
            this.Shop.Deinitialize();
            this.ShopCart.Deinitialize();
            this.BakeryRanking.Deinitialize();
            ContentUnlock.Deinitialize();
            // Only the last four calls are null-conditional; the earlier ones assume their member
            // exists, which the constructor guarantees unless a property was replaced.
            Time?.Deinitialize();
            DayFlow?.Deinitialize();
            CakeDecorationPhases?.Deinitialize();
            Parcels?.Deinitialize();

            Initialized = false;
        }

        #endregion

        /// <summary>
        /// The returned pack starts empty; its BeforeSave and AfterLoad move the BakingData between
        /// the pack and the registered service.
        /// </summary>
        public ISavePack SaveYourself()
        {
            return new BakingDataSaveable();
        }

        private class BakingDataSaveable : ISavePack
        {
            /// <summary>
            /// The only payload of this pack; the binary hooks below carry nothing.
            /// </summary>
            public BakingData data;

            public virtual void AfterLoad()
            {
                // If no BakingService is registered when the load completes, the loaded data is
                // discarded and the service keeps its current BakingData.
                if (Game.Services.TryGetService<BakingService>(out var bakingService))
                {
                    bakingService.Data = data;
                }
            }

            public virtual void BeforeSave()
            {
                if (Game.Services.TryGetService<BakingService>(out var bakingService))
                {
                    data = bakingService.Data;
                }
            }

            /// <summary>
            /// Reports no binary section: false, an int.MinValue id and null bytes, and
            /// DeserializeBinary accordingly ignores its input.
            /// </summary>
            public virtual bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;
                return false;
            }

            public virtual void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }
    }
}
