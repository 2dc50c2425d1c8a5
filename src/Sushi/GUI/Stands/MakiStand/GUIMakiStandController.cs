/*
 * Opens and hides the maki stand window as the kitchen's rolling mat starts and stops running.
 * Start looks up the mat, subscribes to IsRunningChanged and builds one view model that is reused
 * on every open; OnDestroy unsubscribes. Without a mat the window just stays hidden.
 */
using UnityEngine;

namespace Sushi.GUI.Stands.MakiStand
{
	public class GUIMakiStandController : MonoBehaviour
	{
		[SerializeField]
		private GUIMakiStand guiMakiStand = null;

		private RollingMat mat;
		private GUIMakiStandViewModel guiViewModel;

		private void Start()
		{
			mat = Game.KitchenServices.ObjectContainer.GetObject<RollingMat>();

			if (mat != null)
			{
				mat.IsRunningChanged += MatOnIsRunningChanged;
				guiViewModel = new GUIMakiStandViewModel(mat);
			}

			guiMakiStand.HideWindow();
		}

		private void OnDestroy()
		{
			if (mat != null)
			{
				mat.IsRunningChanged -= MatOnIsRunningChanged;
				mat = null;
			}
		}

		private void MatOnIsRunningChanged(bool isMatInteractionActive)
		{
			var guiMakiStandIsActive = guiMakiStand.gameObject.activeSelf;

			// Checking the window's active state keeps repeated events carrying the same value
			// from reopening or re-hiding it.
			if (isMatInteractionActive && !guiMakiStandIsActive)
			{
				guiViewModel.OnShowGui();
				guiMakiStand.OpenWindow(guiViewModel);
			}
			else if (!isMatInteractionActive && guiMakiStandIsActive)
			{
				guiMakiStand.HideWindow();
			}
		}
	}
}
