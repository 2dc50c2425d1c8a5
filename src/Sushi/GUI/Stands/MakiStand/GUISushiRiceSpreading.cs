/*
 * Shows the rice spreading progress bar, initializing its thresholds once. Each frame it polls the
 * view model, and whenever a readback has finished it pushes the ratio to the bar and starts the
 * next one. Hide deactivates the object, which stops Update from running.
 */
using UnityEngine;

namespace Sushi.GUI.Stands.MakiStand
{
	public class GUISushiRiceSpreading : MonoBehaviour
	{
		[SerializeField] private GUISushiSegmentedProgressBar progressBar;

		private GUIRiceSpreadingViewModel viewModel;

		public void Show(GUIRiceSpreadingViewModel viewModel)
		{
			if (!progressBar.IsInitialized)
			{
				progressBar.Init(Game.Configurations.Sushi.Rice.RiceSpreadingThresholds);
			}

			this.viewModel = viewModel;
			gameObject.SetActive(true);
			progressBar.SetValue(viewModel.RiceSpreadRatio);
			viewModel.UpdateRatio();
		}

		public void Hide()
		{
			this.viewModel = null;
			gameObject.SetActive(false);
		}

		private void Update()
		{
			if (viewModel.IsReadyToRead)
			{
				progressBar.SetValue(viewModel.RiceSpreadRatio);
				viewModel.UpdateRatio();
			}
		}
	}
}
