/*
 * Debug drawer that can be told which GameState is the current content.
 */
namespace DebugOptions {
    public interface IContentDebugDrawer : IDebugDrawer
    {
        void SetCurrentContent(GameState content);
    }
}
