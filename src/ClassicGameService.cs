/*
 * Creates the standard time, day-flow and daily quest services plus, only in career mode, a menu
 * service, and initializes them all through an InitializationQueue. Initialized is set and the
 * callback is invoked only once the queue reports completion; Deinitialize tears each service down
 * and clears the flag.
 */
using Steamworks;
using CS.DailyQuests;

public class ClassicGameService : IGameService, Initialization.IInitializable
{
    public bool Initialized { get; private set; }

    public ITimeService Time => StandardTime;
    public IDayFlowService DayFlow => StandardDayFlow;
    public StandardTimeManager StandardTime { get; }
    private StandardDayFlowManager StandardDayFlow { get; }
    public IDailyQuestsService DailyQuests { get; }

    public RecipeMenu.MenuService MenuService { get; private set; }

    public ClassicGameService()
    {
        StandardTime = new StandardTimeManager();
        StandardDayFlow = new StandardDayFlowManager();
        DailyQuests = new DailyQuestsManager();
    }

    public void Initialize(System.Action initialized)
    {
        var queue = new Initialization.InitializationQueue();
        queue.Add(StandardTime);
        queue.Add(StandardDayFlow);
        queue.Add(DailyQuests);

        // Outside career mode MenuService stays unset, so its Deinitialize call is skipped by the
        // ?. operator.
        if(LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Career))
        {
            MenuService = new RecipeMenu.MenuService();
            queue.Add(MenuService);
        }

        queue.InitializeAll(() =>
        {
            Initialized = true;
            initialized?.Invoke();
        });
    }

    public void Deinitialize()
    {
        StandardTime?.Deinitialize();
        // DayFlow returns the same object as StandardDayFlow.
        DayFlow?.Deinitialize();
        DailyQuests?.Deinitialize();
        MenuService?.Deinitialize();

        Initialized = false;
    }
}
