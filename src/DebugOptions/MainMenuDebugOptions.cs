/*
 * Debug options for the Menu state; the main-menu Base tab is its only drawer and is selected from
 * the start.
 */
namespace DebugOptions
{
    public class MainMenuDebugOptions : ContentDebugOptionsBase
    {
        public override GameState ContentState => GameState.Menu;

        protected override void InitDependencies()
        {
            debugDrawers.Add(new MainMenuBaseDebugView());
        }
    }
}
