/*
 * Base tab for the pizza content, offered only while Game.CurrentPizzaGameService is set.
 */
namespace DebugOptions
{
    public class PizzaDLCBaseDebugView : IDependableDebugDrawer
    {
        private string pizzaOrderId;

        public string DebugName => "Base";

        public bool CanDraw => Game.CurrentPizzaGameService != null;

        public void DrawContent()
        {
        }
    }
}
