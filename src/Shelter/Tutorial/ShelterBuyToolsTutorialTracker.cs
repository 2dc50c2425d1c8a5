/*
 * Completes the tutorial when any parcel from sender "SHELTER_C" changes to the pending state. The
 * hook is a static ParcelData event, so state changes of every parcel pass through the sender and
 * state check.
 */
namespace Shelter.Tutorial
{
	using Parcel;

	public class ShelterBuyToolsTutorialTracker : ShelterPhaseTutorialTracker
	{
		protected override void AttachToEvents()
		{
			base.AttachToEvents();
			ParcelData.ParcelStateChanged += this.ParcelDataOnParcelStateChanged;
		}

		protected override void DetachFromEvents()
		{
			base.DetachFromEvents();
			ParcelData.ParcelStateChanged -= this.ParcelDataOnParcelStateChanged;
		}

		private void ParcelDataOnParcelStateChanged(ParcelData parcel)
		{
			if (parcel.SenderId == "SHELTER_C" && parcel.ParcelState == ParcelState.Pending)
			{
				this.CompleteTutorial();
			}
		}
	}
}
