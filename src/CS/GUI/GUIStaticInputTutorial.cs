/*
 * Shows an input prompt icon and localized label for fixed action names, using the joystick action
 * when one is set and joystick control is active, and the keyboard action otherwise. On enable it
 * applies the current controller type at once and then follows controller changes until disabled.
 * When the active controller's group is not in targetControllerTypes it hides the icons, and also
 * the label if ToggleTextWithIcons is set.
 */
using UnityEngine;
using Rewired;
using System.Collections.Generic;

namespace CS.GUI
{
	// Mostly for keyboard keys mostly, but can be used for controllers also. This is not dynamic,
	// and wont update if user overrides his controller configurations.
	public class GUIStaticInputTutorial : GUIInputTutorial
	{
		[Header("Static values")]
		[SerializeField]
		protected string inputActionName;

		[SerializeField]
		protected string joystickInputActionName;

		[SerializeField]
		[Tooltip("Only for axis based actions.")]
		protected Pole axisContribution;

		[SerializeField]
		protected string labelLocID;

		[SerializeField]
		protected bool ToggleTextWithIcons;

		[SerializeField]
		protected List<ControllerType> targetControllerTypes = new List<ControllerType> { ControllerType.Joystick, ControllerType.Custom };

		private void OnEnable()
		{
			// Applied before subscribing so the prompt matches the controller active at enable
			// time instead of waiting for the next change.
			OnControllerChanged(Game.Input.CurrentControllerType);
			
			Game.Input.OnControllerChanged += OnControllerChanged;
		}

		private void OnDisable()
		{
			Game.Input.OnControllerChanged -= OnControllerChanged;
		}
		
		public void SetKeyboardAction(string keyboardAction)
		{
			inputActionName = keyboardAction;
			SetIconAndText();
		}

		public void SetJoystickAction(string joystickAction)
		{
			joystickInputActionName = joystickAction;
			SetIconAndText();
		}

		public void SetLabelLocalizationKey(string desiredKey)
		{
			labelLocID = desiredKey;
			SetIconAndText();
		}

        public void SetAxisRange(AxisRange axisRange)
        {
            // Any range other than Positive becomes Negative; unlike the other setters this does
            // not refresh, so the new pole appears on the next refresh.
            axisContribution = axisRange == AxisRange.Positive ? Pole.Positive : Pole.Negative;
        }

        private void SetIconAndText()
		{
			string inputAction;

			// A null or empty joystick name falls back to the keyboard action even under joystick
			// control.
			if (string.IsNullOrEmpty(joystickInputActionName) == false && Game.Input.JoystickControl)
			{
				inputAction = joystickInputActionName;
			}
			else
			{
				inputAction = inputActionName;
			}

			(Sprite iconSprite, string text) = Game.Input.Icons.GetIconForAction(
				inputAction,
				axisContribution,
				false);

			SetIcon(iconSprite, false);
			SetText(text, this.labelLocID);
		}

		/// <summary>
		/// Switches both icon objects, skipping either one that is null.
		/// </summary>
		private void ToggleIcons(bool enabled)
		{
			this.icon?.gameObject.SetActive(enabled);
			this.customIcon?.gameObject.SetActive(enabled);
		}

		/// <summary>
		/// Keyboard and Mouse form one group and Joystick and Custom another; listing either member
		/// enables the whole group. With the default list of Joystick and Custom, a change to Mouse
		/// hides the icons. Other controller types change nothing.
		/// </summary>
		private void OnControllerChanged(ControllerType type)
		{
			switch (type)
			{
				case ControllerType.Keyboard:
				case ControllerType.Mouse:
					{
						// Only if we're listening keyboard / mouse
						if (this.targetControllerTypes.Contains(ControllerType.Keyboard) || this.targetControllerTypes.Contains(ControllerType.Mouse))
						{
							SetIconAndText();

							if (this.ToggleTextWithIcons)
							{
								this.label.gameObject.SetActive(true);
							}
						}
						else
						{
							ToggleIcons(false);

							if (this.ToggleTextWithIcons)
							{
								this.label.gameObject.SetActive(false);
							}
						}

						break;
					}

				case ControllerType.Joystick:
				case ControllerType.Custom:
					{
						// Only if we're listening joystick
						if (this.targetControllerTypes.Contains(ControllerType.Joystick) || this.targetControllerTypes.Contains(ControllerType.Custom))
						{
							SetIconAndText();

							if (this.ToggleTextWithIcons)
							{
								this.label.gameObject.SetActive(true);
							}
						}
						else
						{
							ToggleIcons(false);

							if (this.ToggleTextWithIcons)
							{
								this.label.gameObject.SetActive(false);
							}
						}

						break;
					}
			}
		}
	}
}
