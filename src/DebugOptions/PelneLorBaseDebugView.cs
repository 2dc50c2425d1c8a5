/*
 * PelneLor Base tab; its CanDraw is always true, so it is always offered.
 */
namespace DebugOptions
{
    public class PelneLorBaseDebugView : IDependableDebugDrawer
    {
        public string DebugName => "Base";

        public bool CanDraw => true;

        public void DrawContent()
        {
        }
    }
}
