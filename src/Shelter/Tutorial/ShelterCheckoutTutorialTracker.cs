/*
 * Completes the tutorial, which then applies the inherited setup element, when any checkout point
 * starts showing its checkout UI. Only checkout points present at attach time are subscribed;
 * points added later are not tracked.
 */
namespace Shelter.Tutorial
{
	public class ShelterCheckoutTutorialTracker : ShelterCSTSTutorialTracker
	{
		protected override void AttachToEvents()
		{
			base.AttachToEvents();

			foreach (ShelterCheckoutSpawnPoint sp in Game.CurrentShelterGameService.CheckoutService.CheckoutPoints)
			{
				sp.CheckoutUIShowing += this.SOnPlateRegistered;
			}
		}

		protected override void DetachFromEvents()
		{
			base.DetachFromEvents();

			foreach (ShelterCheckoutSpawnPoint sp in Game.CurrentShelterGameService.CheckoutService.CheckoutPoints)
			{
				sp.CheckoutUIShowing -= this.SOnPlateRegistered;
			}
		}

		private void SOnPlateRegistered()
		{
			this.CompleteTutorial();
		}
	}
}
