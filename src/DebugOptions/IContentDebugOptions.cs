/*
 * Debug options tied to a GameState, with a flag for whether they are available in the menu.
 */
namespace DebugOptions {
    public interface IContentDebugOptions
    {
        GameState ContentState { get; }
        bool AvailableInMenu { get; }
    }
}
