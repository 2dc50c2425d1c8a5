/*
 * Base tab for the shelter content, offered only while Game.CurrentShelterGameService is set. Its
 * fields hold preset string values and a star value.
 */
namespace DebugOptions
{
    public class ShelterDLCBaseDebugView : IDependableDebugDrawer
    {
        private string recipeIdStr = "1143";
        private string radiationStr = "radiation";
        private string productIdStr = "5098";
        private float stars = 5;

        public string DebugName => "Base";

        public bool CanDraw => Game.CurrentShelterGameService != null;

        public void DrawContent()
        {
        }
    }
}
