/*
 * Base debug drawer: it has a display name and a method that draws its content.
 */
namespace DebugOptions {
    public interface IDebugDrawer
    {
        string DebugName { get; }
        void DrawContent();
    }
}
