/// <summary>
/// Clickable that runs the base click handling, then starts the checkout stand launch.
/// </summary>
public class CheckoutStandTrigger : Clickable
{
	public override void OnLeftClick()
	{
		base.OnLeftClick();
		CheckoutStand.Me.BeginLaunch();
	}
}
