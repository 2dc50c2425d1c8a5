/*
 * Completes the tutorial when the handbook window opens. If no handbook exists at attach time, no
 * hook is added and this route never completes.
 */
namespace Shelter.Tutorial
{
	using Shelter.GUI.Handbook;

	public class ShelterOpenHandbookTutorialTracker : ShelterPhaseTutorialTracker
	{
		protected override void AttachToEvents()
		{
			base.AttachToEvents();

			if (GUIHandbook.Me != null)
			{
				GUIHandbook.Me.WindowOpened += this.MeOnOnOpenWindow;
			}
		
		}

		protected override void DetachFromEvents()
		{
			base.DetachFromEvents();

			if (GUIHandbook.Me != null)
			{
				GUIHandbook.Me.WindowOpened -= this.MeOnOnOpenWindow;
			}
		}

		private void MeOnOnOpenWindow()
		{
			this.CompleteTutorial();
		}
	}
}
