namespace Baking.GUI.PhoneUI.CookBay
{
    /// <summary>
    /// The supply shop app: its views (shop, orders, order details) do the work.
    /// </summary>
    public class CookBayApp : MobileApp
    {

    }
}
