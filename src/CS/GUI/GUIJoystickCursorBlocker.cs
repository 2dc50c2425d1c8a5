/*
 * Shows a blocking image while joystick control is active. The image is refreshed when the
 * component is enabled and on every controller change. When the player switches to the mouse, it
 * can also clear the UI selection.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIJoystickCursorBlocker : MonoBehaviour
	{
		[SerializeField]
		private Image blockingImage;

		[SerializeField]
		[Tooltip("Should currently selected object be cleared when player begins using mouse")]
		private bool deselectOnCursorEnable;

		private void OnEnable()
		{
			UpdateImage();
			// The handler is subscribed only while the component is enabled, and OnDisable removes
			// it, so a disabled blocker stops reacting to controller changes.
			Game.Input.OnControllerChanged += InputManager_OnControllerChanged;
		}

		private void OnDisable()
		{
			Game.Input.OnControllerChanged -= InputManager_OnControllerChanged;
		}

		private void InputManager_OnControllerChanged(ControllerType controllerType)
		{
			UpdateImage();
			if (deselectOnCursorEnable && controllerType == ControllerType.Mouse)
			{
				EventSystem.current.SetSelectedGameObject(null);
			}
		}

		private void UpdateImage()
		{
			blockingImage.enabled = Game.Input.JoystickControl;
		}
	}
}
