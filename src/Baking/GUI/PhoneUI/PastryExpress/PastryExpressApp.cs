/*
 * Declares a phone app type that adds nothing to its MobileApp base.
 */
namespace Baking.GUI.PhoneUI.PastryExpress
{
    public class PastryExpressApp : MobileApp
    {

    }
}
