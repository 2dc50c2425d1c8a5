/*
 * Debug options for the PizzaSandbox state, with the pizza Base tab as its only drawer, selected
 * from the start.
 */
namespace DebugOptions
{
    public class PizzaDlCDebugOptions : ContentDebugOptionsBase
    {
        public override GameState ContentState => GameState.PizzaSandbox;

        protected override void InitDependencies()
        {
            debugDrawers.Add(new PizzaDLCBaseDebugView());
        }
    }
}
