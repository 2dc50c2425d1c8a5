/*
 * Colour picker window. OpenWindow hides the phone UI, loads the current colour and binds the
 * accept and cancel buttons for this opening. Accept hands the picked colour to the callback and
 * closes the window. CloseWindow brings back a hidden phone and strips the listeners. Update maps
 * the right-click, cancel and accept inputs onto these actions.
 */
using System;
using Baking.GUI.PhoneUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public class GUIColorPicker : GUIGenericWindow
	{
		[SerializeField]
		private UIColorPickerController colorPickerController;

		[SerializeField]
		private Button acceptButton;
		[SerializeField]
		private Button cancelButton;

		public void OpenWindow(Color currentColor, Action<Color> colorSelectedCallback)
		{
			if(PhoneController.Me.IsNotNull())
			{
				PhoneController.Me.AnimateAnyToHidden();
			}

			base.OpenWindow();

			Game.KitchenServices.KitchenInput.SetCursor(false, true);
			colorPickerController.SetColor(currentColor);

			acceptButton.onClick.AddListener(() =>
			{
				colorSelectedCallback?.Invoke(colorPickerController.SelectedColor);
				CloseWindow();
			});

			cancelButton.onClick.AddListener(CloseWindow);
		}

		public override void CloseWindow()
		{
			if(PhoneController.Me.IsNotNull() && PhoneController.Me.State == PhoneController.PhoneState.Hidden)
			{
				PhoneController.Me.AnimateHiddenToAny();
			}

			base.CloseWindow();

			// Listeners are added on every OpenWindow. Removing them here stops a later opening
			// from also firing an earlier callback.
			acceptButton.onClick.RemoveAllListeners();
			cancelButton.onClick.RemoveAllListeners();
		}

		protected virtual void Update()
		{
			if(Player.Me.HasAbilityForSchool(PlayerActionAbility.RightClickShop) && Game.Input.RightClick.GetButtonDown())
			{
				CloseWindow();
			}

			if(Game.Input.UICancel.GetButtonDown())
			{
				CloseWindow();
			}

			if(Game.Input.UIAccept.GetButtonDown())
			{
				acceptButton?.onClick.Invoke();
			}
		}
	}
}
