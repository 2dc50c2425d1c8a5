
/*
 * Owns the pizza mode's managers: the constructor creates them, Initialize sets them up and
 * Deinitialize tears them down. Some managers are initialized directly from configuration data.
 * Player stats, time, cheese resources and day flow, plus the custom menu service in pizza state,
 * go through an initialization queue. The queue's completion callback sets Initialized and then
 * calls the caller's callback.
 */
namespace Pizza
{
    public class PizzaService : IGameService, Initialization.IInitializable
    {
        public bool Initialized { get; private set; }
        public OrdersManager OrdersManager { get; private set; }
        public OrdersSummaryManager OrdersSummaryManager { get; private set; }
        public PizzaDecorationProductFactoryBase DecorationProductFactory { get; private set; }
        public PizzaRecipesManager RecipesManager { get; private set; }
        public CheeseResourcesManager CheeseResourcesManager { get; private set; }
        public QuestsManager QuestsManager { get; private set; }
        public PlayerProgressManager Progress { get; private set; }
        public PizzaPlayerStats PlayerStats { get; private set; }
        public PizzaGenerator PizzaGenerator { get; private set; }

        /// <summary>
        /// These interface views wrap the same time and day-flow managers, and Deinitialize tears
        /// them down through these views.
        /// </summary>
        public ITimeService Time => PizzaTime;
        public IDayFlowService DayFlow => PizzaDayFlow;
        public PizzaTimeManager PizzaTime { get; private set; }
        public PizzaDayFlowManager PizzaDayFlow { get; private set; }

        /// <summary>
        /// This is the only manager with a public setter. Both Initialize and Deinitialize pass
        /// this service to it.
        /// </summary>
        public PizzaAchievementsManager AchievementsManager { get; set; }

        public PizzaCustomMenuService CustomMenuService { get; private set; }

        /// <summary>
        /// Creates the managers but initializes none of them; the generator captures the global
        /// generator configuration here.
        /// </summary>
        public PizzaService()
        {
            OrdersSummaryManager = new OrdersSummaryManager();
            DecorationProductFactory = new PizzaDecorationProductFactory(Game.AssetBundles);
            RecipesManager = new PizzaRecipesManager();
            OrdersManager = new OrdersManager();
            CheeseResourcesManager = new CheeseResourcesManager();
            AchievementsManager = new PizzaAchievementsManager();

            PlayerStats = new PizzaPlayerStats();

            Progress = new PlayerProgressManager();
            PizzaGenerator = new PizzaGenerator(Game.Configurations.Pizza.PizzaGenerator);
            QuestsManager = new QuestsManager();

            PizzaTime = new PizzaTimeManager();
            PizzaDayFlow = new PizzaDayFlowManager();

            CustomMenuService = new PizzaCustomMenuService();
        }

        public void Initialize(System.Action onInitialized)
        {
            // In sandbox state the quest manager gets an empty list, so no configured quests are
            // loaded.
            var quests = LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.PizzaSandbox) ? new System.Collections.Generic.List<PizzaQuest>() : Game.Configurations.Pizza.Quests.AllQuests;

            QuestsManager.Initialize(quests);
            Progress.Initialize();
            OrdersSummaryManager.Initialize();
            RecipesManager.Initialize(Game.Configurations.Pizza.Recipes.AllRecipes);
            OrdersManager.Initialize(Game.Configurations.Pizza.Constants.PizzaOrdersConstants.MaxConcurentOrders);
            AchievementsManager.Initialize(this);

            // Initialized stays false until the queue calls back after all queued services finish.
            var queue = new Initialization.InitializationQueue();

            queue.Add(PlayerStats);
            queue.Add(PizzaTime);
            queue.Add(CheeseResourcesManager);
            queue.Add(PizzaDayFlow);

            if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Pizza))
            {
                queue.Add(CustomMenuService);
            }

            queue.InitializeAll(() =>
            {
                Initialized = true;
                onInitialized?.Invoke();
            });
        }

        /// <summary>
        /// Each call is null-conditional, so a manager that is absent is skipped rather than
        /// throwing.
        /// </summary>
        public void Deinitialize()
        {
            OrdersManager?.Deinitialize();
            RecipesManager?.Deinitialize();
            PlayerStats?.Deinitialize();
            Progress?.Deinitialize();
            OrdersSummaryManager?.Deinitialize();
            CheeseResourcesManager?.Deinitialize();
            QuestsManager?.Deinitialize();
            Time?.Deinitialize();
            DayFlow?.Deinitialize();
            AchievementsManager?.Deinitialize(this);
            CustomMenuService?.Deinitialize();

            Initialized = false;
        }
    }
}
