namespace DebugOptions
{
    /// <summary>
    /// Pelnelor mode has only its base view.
    /// </summary>
    public class PelneLorDebugOptions : ContentDebugOptionsBase
    {
        public override GameState ContentState => GameState.PelneLor;

        protected override void InitDependencies()
        {
            debugDrawers.Add(new PelneLorBaseDebugView());
        }
    }
}
