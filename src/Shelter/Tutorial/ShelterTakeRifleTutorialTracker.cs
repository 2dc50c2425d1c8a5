/*
 * Completes the tutorial when a picked-up object is a Rifle, which then applies the inherited
 * setup element.
 */
namespace Shelter.Tutorial
{
	public class ShelterTakeRifleTutorialTracker : ShelterCSTSTutorialTracker
	{
		protected override void HandleOnPickUp(IMovable movable)
		{
			if (movable is Rifle)
			{
				this.CompleteTutorial();
			}
		}
	}
}
