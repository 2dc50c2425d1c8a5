/*
 * Opens and hides the nigiri stand window as the kitchen's nigiri creation stand starts and stops
 * running. Start looks up the stand, subscribes to IsRunningChanged and creates one view model
 * that is reused on every open; OnDestroy unsubscribes. If no stand exists, the window simply
 * stays hidden.
 */
using UnityEngine;

namespace Sushi.GUI.Stands.NigiriStand
{
	public class GUINigiriStandController : MonoBehaviour
	{
		[SerializeField]
		private GUISushiNigiriStand guiNigiriStand = null;

		private NigiriCreationStand nigiriStand;
		private GUINigiriStandViewModel guiViewModel;

		private void Start()
		{
			nigiriStand = Game.KitchenServices.ObjectContainer.GetObject<NigiriCreationStand>();

			if (nigiriStand != null)
			{
				nigiriStand.IsRunningChanged += StandOnIsRunningChanged;
				guiViewModel = new GUINigiriStandViewModel(nigiriStand);
			}

			guiNigiriStand.HideWindow();
		}

		private void OnDestroy()
		{
			if (nigiriStand != null)
			{
				nigiriStand.IsRunningChanged -= StandOnIsRunningChanged;
				nigiriStand = null;
			}
		}

		private void StandOnIsRunningChanged(bool isActive)
		{
			var guiNigiriStandIsActive = guiNigiriStand.gameObject.activeSelf;

			// The window's current active state gates both branches, so events that repeat the
			// same value are ignored.
			if (isActive && !guiNigiriStandIsActive)
			{
				guiViewModel.OnShowGui();
				guiNigiriStand.OpenWindow(guiViewModel);
			}
			else if (!isActive && guiNigiriStandIsActive)
			{
				guiNigiriStand.HideWindow();
			}
		}
	}
}
