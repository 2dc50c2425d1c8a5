/*
 * Window that mirrors a maki stand view model. OpenWindow stores the model, opens the window and
 * draws it once. Each frame, Update ticks the model, refreshes the hover popup, and redraws the
 * process steps, rice spreading panel, hint and maki name only when the model is dirty, then
 * clears that flag. Closing the window drops the model, so Update needs the window open.
 */
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI.Stands.MakiStand
{
	public class GUIMakiStand : GUIGenericWindow
	{
		[Header("Maki Stand GUI")]
		[SerializeField]
		private GUISushiRiceSpreading guiRiceSpreading = null;

		[SerializeField]
		private GUIStandProcessState guiProcessState = null;

		[SerializeField]
		private GUIMakiName makiName = null;

		[SerializeField]
		private GUIStandHint hint = null;

		private GUIMakiStandViewModel viewModel;
		private Clickable currentlyHoveredClickable;

		public void OpenWindow(GUIMakiStandViewModel viewModel)
		{
			this.viewModel = viewModel;

			OpenWindow();
			UpdateGui();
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

			// When nothing is hovered, the popup is hidden and the cached target is cleared, so
			// the same object shows again when hovered next time.
			if (clickable == null)
			{
				GUIKitchen.Me.hoverWindow.Hide(clickable);
				currentlyHoveredClickable = null;
				return;
			}

			// When the target is the same as last frame, the popup is already up, so it is not
			// re-shown every frame.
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

				case MovableTool movableTool:
					GUIKitchen.Me.hoverWindow.Show(movableTool);
					break;

				// Other clickables get no popup, and clearing the cache makes each later frame
				// retry this branch.
				default:
					GUIKitchen.Me.hoverWindow.Hide(clickable);
					currentlyHoveredClickable = null;
					break;
			}
		}

		private void UpdateGui()
		{
			// CanProgressState is passed as both the completed and can-progress flag, so the
			// current step's check mark appears exactly when progress is allowed.
			guiProcessState.SetProcessState((int)viewModel.CurrentState, viewModel.CanProgressState, viewModel.CanProgressState);
			UpdateRiceSpreadingGui();
			hint.Set(viewModel.HintLocId, viewModel.IsHintWarning);
			makiName.Set(viewModel.MakiIngredientCount);
		}

		private void UpdateRiceSpreadingGui()
		{
			// Comparing against the panel's own active flag makes Show and Hide run only when the
			// state changes, not on every redraw.
			if (viewModel.IsSpreadingRice && !guiRiceSpreading.gameObject.activeSelf)
			{
				guiRiceSpreading.Show(viewModel.RiceSpreadingViewModel);
			}
			else if (!viewModel.IsSpreadingRice && guiRiceSpreading.gameObject.activeSelf)
			{
				guiRiceSpreading.Hide();
			}
		}
	}
}
