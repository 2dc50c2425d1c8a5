/*
 * A phone app type that adds nothing to the base MobileApp.
 */
namespace Sushi.GUI.Phone
{
	public class SushiPerksApp : Baking.GUI.PhoneUI.MobileApp
	{

	}
}
