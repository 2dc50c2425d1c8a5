/*
 * Name-entry window for saving a custom cake covering under a name that is not already taken.
 * OpenWindow stores the taken names and the callback, picks the prompt key by covering type and
 * prefills the field. It also hooks up the input field, the accept button and the gamepad
 * text-entry handler, and CloseWindow unhooks them. Update reads accept and back input every frame
 * and keeps the accept button's interactable state in step with IsNameAcceptable. A successful
 * accept passes the name to the callback and closes the window.
 */
using System;
using System.Collections.Generic;
using Baking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUICakeCoveringSave : GUIGenericWindow
	{
		[SerializeField] private TMP_InputField nameInputField = null;
		[SerializeField] private Button acceptSaveNameButton = null;
		[SerializeField] private GameObject nameTakenInfo = null;
		[SerializeField] private AutoLocalizedText writeNametext;

		private GUISteamGamepadInputHandler gamepadInputHandler = null;
		/// <summary>
		/// Created and initialised on first access, so Start, OnDestroy and OpenWindow all share
		/// one handler.
		/// </summary>
		private GUISteamGamepadInputHandler GamepadInputHandler
		{
			get
			{
				if (gamepadInputHandler == null)
				{
					gamepadInputHandler = new GUISteamGamepadInputHandler();
					gamepadInputHandler.Init();
				}
				
				return gamepadInputHandler;
			}
		}

		private List<string> UsedNames { get; set; } = null;
		private Action<string> NameSelectedCallback { get; set; } = null;

		private void Start()
		{
			GamepadInputHandler.Init();
		}

		protected override void OnDestroy()
		{
			GamepadInputHandler.Deinit();
			base.OnDestroy();
		}

		public void OpenWindow(List<string> usedNames, Action<string> nameSelectedCallback, CakeCoveringType cakeCoveringType)
		{
			base.OpenWindow();
			
			Game.KitchenServices.KitchenInput.SetCursor(false, true);
			
			UsedNames = usedNames;
			NameSelectedCallback = nameSelectedCallback;

			if (cakeCoveringType == CakeCoveringType.Frosting)
			{
				writeNametext.text = "DLC_CC_cstfrstname";
			}
			else if (cakeCoveringType == CakeCoveringType.Icing)
			{
				writeNametext.text = "DLC_CC_csticingname";
			}
			
			if (nameInputField != null)
			{
				// With gamepad control the field is prefilled with the first free suffix: with
				// "Frosting_0" and "Frosting_1" taken, index goes 0, 1, 2 and the field gets
				// "Frosting_2". UsedNames must be non-null here.
				if (Game.Input.JoystickControl)
				{
					var prefix = "Frosting_";
					int index = -1;
					do
					{
						++index;
					} while (UsedNames.Contains(prefix + index));

					nameInputField.text = prefix + index;
				}
				else
				{
					nameInputField.text = string.Empty;
				}
			}
			
			AttachToEvents();
			GamepadInputHandler.OpenWindow(string.Empty);
		}
		
		public override void CloseWindow()
		{
			base.CloseWindow();
			
			DetachFromEvents();
			nameInputField.onSelect.RemoveListener(GamepadInputHandler.OpenWindow);
		}

		protected virtual void Update()
		{
			bool acceptPressed = Game.Input.JoystickControl ? Game.Input.UIAccept.GetButtonDown() : Game.Input.UIAccept2.GetButtonDown(); 
			if (acceptPressed)
			{
				HandleOnAcceptButtonClicked();
			}

			if (Shelter.GUI.ShelterInputUtils.BackOrClose())
			{
				CloseWindow();
			}

			// This runs every frame and sets interactable from emptiness and the taken-name check.
			acceptSaveNameButton.interactable = IsNameAcceptable(nameInputField.text);
		}
		
		private void AttachToEvents()
		{
			nameInputField?.onValueChanged.AddListener(HandleOnNameInputFieldChanged);
			acceptSaveNameButton?.onClick.AddListener(HandleOnAcceptButtonClicked);
			
			GamepadInputHandler.WindowClosed += OnGamepadInputReceived;
		}

		private void DetachFromEvents()
		{
			GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
			
			// RemoveAllListeners drops only runtime listeners, so listeners set up in the
			// inspector survive closing.
			nameInputField?.onValueChanged.RemoveAllListeners();
			acceptSaveNameButton?.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Writing the text raises onValueChanged as typing would, and selecting the accept button
		/// waits one frame.
		/// </summary>
		private void OnGamepadInputReceived(string desiredText)
		{
			nameInputField.text = desiredText;
			Game.Coroutines.StartWaitForNextFrame(() => 
			{
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(acceptSaveNameButton.gameObject);
			});
		}

		/// <summary>
		/// Also shows the name-taken hint. Update overwrites the interactable value set here each
		/// frame with its IsNameAcceptable check, which also rejects an empty name. UsedNames must
		/// be non-null.
		/// </summary>
		private void HandleOnNameInputFieldChanged(string newValue)
		{
			bool nameUsed = UsedNames.Contains(newValue);
			acceptSaveNameButton.interactable = !nameUsed;
			
			nameTakenInfo.SetActive(nameUsed);
		}

		private bool IsNameAcceptable(string name)
		{
			// A null UsedNames counts as no names taken.
			return !string.IsNullOrEmpty(name) && !(UsedNames?.Contains(name) ?? false);
		}

		private void HandleOnAcceptButtonClicked()
		{
			// The accept key bypasses the button's interactable state, so the name is checked here.
			if (!IsNameAcceptable(nameInputField.text))
			{
				return;
			}
			NameSelectedCallback?.Invoke(nameInputField.text);
			CloseWindow();
		}
	}
}
