/*
 * Composition root for the shelter game mode. It constructs every shelter subsystem up front and
 * exposes them, with time and day flow also reachable through the generic service interfaces.
 * Initialize turns off hint raising, sets up the limited-product and weapon managers directly,
 * then queues the remaining services in a fixed order. It reports completion only after the queue
 * finishes. Deinitialize turns hints back on, tears down every subsystem and clears Initialized.
 */
using Initialization;
using LanleTix;
using Shelter.EnvironmentScene;
using Shelter.Farm;
using Shelter.GUI;
using Shelter.Lore;
using Shelter.Tutorial;

namespace Shelter
{
    public class ShelterService : IGameService, IInitializable, Parcel.IParcelsServiceOwner
    {
        /// <summary>
        /// True only from the queue's completion callback until Deinitialize.
        /// </summary>
        public bool Initialized { get; private set; }

        public ITimeService Time => ShelterTimeManager;
        public IDayFlowService DayFlow => ShelterDayFlowManager;
        public ShelterTimeManager ShelterTimeManager { get; private set; }
        public ShelterDayFlowManager ShelterDayFlowManager { get; private set; }
        public LimitedProductManager LimitedProductManager { get; private set; }
        public WeaponManager WeaponManager { get; private set; }
        public ShelterCheckoutService CheckoutService { get; }
        public ShelterFactionsService FactionsService { get; }
        public Parcel.ParcelsManager Parcels { get; }
        public CaravanTradeService Trade { get; }
        public FarmService Farm { get; }
        public ShelterTutorialService Tutorial { get; }
        public SpawnersContentService SpawnersContent { get; }
        public IEnvironmentSceneService EnvironmentSceneService { get; }
        public LoreService Lore { get; }
        public ShelterAchievementsService AchievementsService { get; }
        
        public ShelterService()
        {
            // Everything is created here, so each property is non-null even before Initialize
            // runs.
            ShelterTimeManager = new ShelterTimeManager();
            ShelterDayFlowManager = new ShelterDayFlowManager();
            LimitedProductManager = new LimitedProductManager();
            WeaponManager = new WeaponManager();
            CheckoutService = new ShelterCheckoutService();
            FactionsService = new ShelterFactionsService();
            Parcels = new Parcel.ParcelsManager();
            Trade = new CaravanTradeService();
            Farm = new FarmService();
            Tutorial = new ShelterTutorialService();
            SpawnersContent = new SpawnersContentService();
            Lore = new LoreService();
            AchievementsService = new ShelterAchievementsService();
            EnvironmentSceneService = new EnvironmentSceneService();
        }
        
        public void Initialize(System.Action initialized)
        {
            Hintorial.Me.raisingEnabled = false;
            
            // These two are set up directly before the queue is built; LimitedProductManager
            // registers for saving and subscribes to product unlocks here.
            LimitedProductManager.Initialize();
            WeaponManager.Initialize();

            // The order of the Add calls sets the order handed to the queue, and InitializeAll
            // finishes through a callback, so completion may come later.
            var initQueue = new InitializationQueue();

            initQueue.Add(ShelterTimeManager);
            initQueue.Add(ShelterDayFlowManager);
            initQueue.Add(Trade);
            initQueue.Add(Lore);
            initQueue.Add(FactionsService);
            initQueue.Add(Parcels);
            initQueue.Add(Farm);
            initQueue.Add(Tutorial);
            initQueue.Add(SpawnersContent);
            initQueue.Add(CheckoutService);
            initQueue.Add(AchievementsService);
            initQueue.Add(EnvironmentSceneService);

            initQueue.InitializeAll(() =>
            {
                // Initialized is set before the caller's callback runs, so the callback sees the
                // service as ready; a null callback is allowed.
                Initialized = true;
                initialized?.Invoke();
            });
        }

        public void Deinitialize()
        {
            Hintorial.Me.raisingEnabled = true;
            Farm.Deinitialize();
            Trade.Deinitialize();
            FactionsService.Deinitialize();
            Parcels.Deinitialize();
            ShelterTimeManager.Deinitialize();
            ShelterDayFlowManager.Deinitialize();
            WeaponManager.Deinitialize();
            LimitedProductManager.Deinitialize();
            Tutorial.Deinitialize();
            SpawnersContent.Deinitialize();
            Lore.Deinitialize();
            CheckoutService.Deinitialize();
            AchievementsService.Deinitialize();
            EnvironmentSceneService.Deinitialize();
            
            // Cleared only after every subsystem has been deinitialized, in an order that differs
            // from setup.
            Initialized = false;
        }
    }
}
