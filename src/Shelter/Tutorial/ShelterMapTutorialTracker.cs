/*
 * Completes the tutorial when the day summary's world map screen opens. The hook is added only if
 * that screen exists at attach time. On detach, the GUIShelter singleton is checked with Unity's
 * object test before the screen is looked up.
 */
namespace Shelter.Tutorial
{
	using Parcel;
	using Shelter.GUI;
	using Shelter.GUI.CaravanTrade;

	public class ShelterMapTutorialTracker : ShelterPhaseTutorialTracker
	{
		protected override void AttachToEvents()
		{
			base.AttachToEvents();
			var screen = LanleTix.TemporalSingleton<GUI.GUIShelter>.Me.DaySummary.GetScreenOfType<GUI.GUIDaySummaryWorldMap>();
			if (screen)
			{
				screen.WindowOpened += this.OnOnOpenWindow;
			}
		}

		protected override void DetachFromEvents()
		{
			base.DetachFromEvents();
			
			if (LanleTix.TemporalSingleton<GUI.GUIShelter>.Me)
			{
				var screen = LanleTix.TemporalSingleton<GUI.GUIShelter>.Me.DaySummary.GetScreenOfType<GUI.GUIDaySummaryWorldMap>();
				if (screen)
				{
					screen.WindowOpened -= this.OnOnOpenWindow;
				}
			}
		}

		private void OnOnOpenWindow()
		{
			this.CompleteTutorial();
		}
	}
}
