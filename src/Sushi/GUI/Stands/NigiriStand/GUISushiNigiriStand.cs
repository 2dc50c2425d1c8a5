/*
 * Window for the nigiri stand, driven by a GUINigiriStandViewModel. OpenWindow draws the step
 * display, hint and shaping bar before opening the window. Each frame, Update ticks the model and
 * refreshes the hover popup. It then redraws the shaping bar when the sub-model is dirty and the
 * rest when the main model is dirty, clearing each flag afterwards. Closing drops the model.
 */
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI.Stands.NigiriStand
{
	public class GUISushiNigiriStand : GUIGenericWindow
	{
		[SerializeField]
		private GUINigiriShapingProgressBar shapingProgressBar = null;

		[SerializeField]
		private GUIStandProcessState processStateDisplay = null;

		[SerializeField]
		private GUIStandHint hint = null;

		private GUINigiriStandViewModel viewModel;
		private Clickable currentlyHoveredClickable;

		public void OpenWindow(GUINigiriStandViewModel viewModel)
		{
			this.viewModel = viewModel;

			UpdateGui();
			UpdateShapeProgress();

			OpenWindow();
		}

		protected override void OnWindowClosed()
		{
			base.OnWindowClosed();

			viewModel = null;
		}

		private void Update()
		{
			viewModel.Update();

			ShowHoverIfNeeded();

			// This is checked before the main flag's early return, so bar moves and progress
			// changes redraw even when nothing else changed.
			if (viewModel.ShapeProgress.IsDirty)
			{
				UpdateShapeProgress();
			}

			if (!viewModel.IsDirty)
			{
				return;
			}

			UpdateGui();
			viewModel.IsDirty = false;
		}

		private void ShowHoverIfNeeded()
		{
			var clickable = viewModel.CurrentlyHoveredClickable;

			if (clickable == null)
			{
				GUIKitchen.Me.hoverWindow.Hide(clickable);
				currentlyHoveredClickable = null;
				return;
			}

			if (currentlyHoveredClickable == clickable)
			{
				return;
			}

			currentlyHoveredClickable = clickable;

			switch (clickable)
			{
				case ProductPart productPart:
					GUIKitchen.Me.hoverWindow.Show(productPart);
					break;

				case Product product:
					GUIKitchen.Me.hoverWindow.Show(product);
					break;

				// Only product parts and products get a popup here; anything else, tools included,
				// lands here and is retried each frame.
				default:
					GUIKitchen.Me.hoverWindow.Hide(clickable);
					currentlyHoveredClickable = null;
					break;
			}
		}

		private void UpdateGui()
		{
			// Completed and can-progress are passed separately here, so a step can show its check
			// mark while progress is still blocked.
			processStateDisplay.SetProcessState((int)viewModel.CurrentState, viewModel.IsCurrentStateCompleted, viewModel.CanProgressState);
			hint.Set(viewModel.HintLocId, viewModel.HintIsWarning);
		}

		private void UpdateShapeProgress()
		{
			var shapeProgressViewModel = viewModel.ShapeProgress;

			// The bar shows only in the Shaping step when a value exists; any other case hides it.
			if (viewModel.CurrentState == NigiriProcessState.Shaping && shapeProgressViewModel.HasValue)
			{
				shapingProgressBar.Show(shapeProgressViewModel.Transform, shapeProgressViewModel.Value);
			}
			else
			{
				shapingProgressBar.Hide();
			}

			shapeProgressViewModel.IsDirty = false;
		}
	}
}
