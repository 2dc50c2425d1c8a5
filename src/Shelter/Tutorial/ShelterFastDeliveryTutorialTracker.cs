/*
 * Tries to complete as soon as attaching happens, and again when the shelter tutorial ends. The
 * base attach and detach are not called, so pick-up and hand events are never hooked.
 */
namespace Shelter.Tutorial
{
	public class ShelterFastDeliveryTutorialTracker : ShelterPhaseTutorialTracker
	{
		protected override void AttachToEvents()
		{
			// Has an effect only if SetActive(true) has already run and the mode matches;
			// TutorialEnded gives a second attempt.
			this.CompleteTutorial();

			if (Game.CurrentShelterGameService?.Tutorial != null)
			{
				Game.CurrentShelterGameService.Tutorial.TutorialEnded += this.HandleOnTutorialEnded;
			}
		}

		protected override void DetachFromEvents()
		{
			if (Game.CurrentShelterGameService?.Tutorial != null)
			{
				Game.CurrentShelterGameService.Tutorial.TutorialEnded -= this.HandleOnTutorialEnded;
			}
		}

		private void HandleOnTutorialEnded()
		{
			this.CompleteTutorial();
		}
	}
}
