/*
 * Passes selection on this object to a parent Selectable as pointer enter and exit, so joystick
 * focus shows the parent's hover look.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
	public class SelectionHelperInApp : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField] private Selectable parent;
		public void OnSelect(BaseEventData eventData)
		{
			if (!Game.Input.JoystickControl) return;
			parent.OnPointerEnter(null);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			// Exit is sent in any input mode, so hover is cleared even after switching input.
			parent.OnPointerExit(null);
		}
	}
}
