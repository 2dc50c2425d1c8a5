/*
 * Clickable that, when the player holds no movable, hides its hover window and opens the plate
 * checkout window; hover is suppressed while something is held.
 */
using CS.GUI;

public class CheckoutPlateSpawner : Clickable
{
	public override void OnLeftClick()
	{
		if (Player.Me.ActiveMovable != null)
		{
			return;
		}
		hideHoverWindow();
		GUIKitchen.Me.boxOfStuff.OpenPlateCheckoutWindow();
	}

	public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
	{
		if (Player.Me.ActiveMovable == null)
		{
			base.OnHover(over, beforeClick, lookForRange);
		}
	}
}
