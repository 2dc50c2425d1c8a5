/*
 * A phone app that exposes its default view and the view currently shown.
 */
namespace Baking.GUI.PhoneUI
{
	public interface IMobileApp
	{
		MobileAppView DefaultView { get; }
		MobileAppView CurrentView { get; }
	}
}
