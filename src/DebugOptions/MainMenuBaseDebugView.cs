/*
 * Main-menu Base tab; its CanDraw is always true, so it is always offered.
 */
namespace DebugOptions
{
    public class MainMenuBaseDebugView : IDependableDebugDrawer
    {
        public void DrawContent()
        {
        }

        public string DebugName => "Base";

        public bool CanDraw => true;
    }
}
