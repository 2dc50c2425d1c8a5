/*
 * Debug options for the Career and ChristmasDinner states. The base constructor runs
 * InitDependencies, so BaseGameDebugView is added first and is the tab selected at start.
 */
namespace DebugOptions
{
    public class BaseGameDebugOptions : ContentDebugOptionsBase
    {
        public override GameState ContentState => GameState.Career | GameState.ChristmasDinner;

        protected override void InitDependencies()
        {   
            debugDrawers.Add(new BaseGameDebugView());
            debugDrawers.Add(new BaseRecipeManagerDebug());
            debugDrawers.Add(new DishSpawner());
            debugDrawers.Add(new BaseGameDailyQuestDebug());
        }
    }
}
