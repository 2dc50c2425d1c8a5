/*
 * Owns the services of the sushi game mode and runs their setup and teardown. Each manager is
 * created once along with this object, and Time and DayFlow expose the sushi time and day-flow
 * managers through the generic interfaces. Initialize sets up the limited product manager directly
 * and queues the rest in a fixed order. Initialized becomes true only when the queue reports
 * completion. Deinitialize tears down the limited product manager and every queued item, then
 * drops the queue.
 */
using System;
using Initialization;
using Parcel;
using Sushi.Achievements;
using Sushi.DataArchive;
using Sushi.Tutorial;

namespace Sushi
{
    public class SushiGameService : IGameService, IInitializable, IParcelsServiceOwner
    {
        public bool Initialized { get; private set; }
        
        public ITimeService Time => SushiTime;
        public IDayFlowService DayFlow => SushiDayFlow;
        public ParcelsManager Parcels { get; } = new ParcelsManager();
        
        public SushiTimeManager SushiTime { get; } = new SushiTimeManager();
        public SushiDayFlowManager SushiDayFlow { get; } = new SushiDayFlowManager();

        public SushiPlayerStats PlayerStats { get; } = new SushiPlayerStats();
        public SushiRecipesManager Recipes { get; } = new SushiRecipesManager();
        public CustomersPreferencesService CustomersPreferences { get; } = new CustomersPreferencesService();
        public Shelter.LimitedProductManager LimitedProductManager { get; } = new Shelter.LimitedProductManager();

        public TutorialService Tutorial { get; } = new TutorialService();
        public SushiDataArchive DataArchive { get; } = new SushiDataArchive();
        public SushiDishServeService DishServe { get; } = new SushiDishServeService();
        
        private SushiAchievements Achievements { get; } = new SushiAchievements();
        
        public SushiOrderManager Orders { get; } = new SushiOrderManager();
        public SushiNotificationsService Notifications { get; } = new SushiNotificationsService();
        
        private InitializationQueue initQueue;

        /// <summary>
        /// Throws through AssertNotInitialized if called again before Deinitialize. The limited
        /// product manager is set up directly before the queue is built. Items are added in the
        /// order listed, with Notifications added last. The callback may be null, and Initialized
        /// is set before it is invoked.
        /// </summary>
        public void Initialize(Action initialized)
        {
            this.AssertNotInitialized();

            LimitedProductManager.Initialize();
            
            initQueue = new InitializationQueue();
            initQueue.Add(Orders);
            initQueue.Add(SushiTime);
            initQueue.Add(SushiDayFlow);
            initQueue.Add(PlayerStats);
            initQueue.Add(Recipes);
            initQueue.Add(CustomersPreferences);
            initQueue.Add(Tutorial);
            initQueue.Add(DataArchive);
            initQueue.Add(DishServe);
            initQueue.Add(Achievements);
            
            initQueue.Add(Notifications);

            initQueue.InitializeAll(() =>
            {
                Initialized = true;
                initialized?.Invoke();
            });
        }

        public void Deinitialize()
        {
            this.AssertInitialized();
            
            LimitedProductManager.Deinitialize();
            
            // Items are deinitialized in the order the queue's Initializables yields them.
            // Clearing initQueue means the next Initialize builds a fresh queue.
            foreach (var initializable in initQueue.Initializables)
            {
                initializable.Deinitialize();
            }

            initQueue = null;
            
            Initialized = false;
        }
    }
}
