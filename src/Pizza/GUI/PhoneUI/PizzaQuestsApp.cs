/*
 * Each frame under joystick control, calls the current view's ShowHintsForGamepad with all-false
 * flags and empty text.
 */
using Baking.GUI.PhoneUI;
namespace Pizza.GUI.PhoneUI
{
	public class PizzaQuestsApp : MobileApp
	{
		protected override void Update()
		{
			base.Update();

			if (Game.Input.JoystickControl)
				CurrentView.ShowHintsForGamepad(false, false, false, "");
		}
	}
}
