/*
 * Completes the tutorial when the farm reports a booster picked, in addition to the base pick-up
 * and hand events. The farm hook is added only if a shelter game service exists at attach time.
 */
namespace Shelter.Tutorial
{
	public class ShelterBoosterTutorialTracker : ShelterPhaseTutorialTracker
	{
		protected override void AttachToEvents()
		{
			base.AttachToEvents();

			if (Game.CurrentShelterGameService != null)
			{
				Game.CurrentShelterGameService.Farm.BoosterPicked += this.HandleBoosterPicked;
			}
		}

		protected override void DetachFromEvents()
		{
			base.DetachFromEvents();
			if (Game.CurrentShelterGameService != null)
			{
				Game.CurrentShelterGameService.Farm.BoosterPicked -= this.HandleBoosterPicked;
			}
		}

		private void HandleBoosterPicked()
		{
			this.CompleteTutorial();
		}
	}
}
