/*
 * A phone app type that inherits all of its behavior from SushiMobileApp.
 */
namespace Sushi.GUI.Phone
{
	public class SushiContactsApp : SushiMobileApp
	{

	}
}
