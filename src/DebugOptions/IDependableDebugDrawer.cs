/*
 * Debug drawer that reports through CanDraw whether it is able to draw.
 */
namespace DebugOptions {
    public interface IDependableDebugDrawer : IDebugDrawer
    {
        bool CanDraw { get; }
    }}
