/*
 * Completes the tutorial when the farm reports any pot's content harvested, in addition to the
 * base pick-up and hand hooks. The farm hook is added only if a shelter game service exists at
 * attach time. The harvested pot argument is ignored.
 */
namespace Shelter.Tutorial
{
	using Shelter.Farm;

	public class ShelterHarvestTutorialTracker : ShelterPhaseTutorialTracker
	{
		protected override void AttachToEvents()
		{
			base.AttachToEvents();

			if (Game.CurrentShelterGameService != null)
			{
				Game.CurrentShelterGameService.Farm.PotContentHarvested += this.HandleOnPotContentHarvested;
			}
		}

		protected override void DetachFromEvents()
		{
			base.DetachFromEvents();

			if (Game.CurrentShelterGameService != null)
			{
				Game.CurrentShelterGameService.Farm.PotContentHarvested -= this.HandleOnPotContentHarvested;
			}
		}

		private void HandleOnPotContentHarvested(PlantPot plantPot)
		{
			this.CompleteTutorial();
		}
	}
}
