/*
 * Selection helpers that set the EventSystem selection only for objects active in the hierarchy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public static class GUISelectionUtils
	{
		public static void SelectIfValid(GameObject gameObject)
		{
			if(gameObject.activeInHierarchy)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
		}

		public static void TrySelectDefaultElementForJoystick(GameObject defaultElement)
		{
			if(Game.Input.JoystickControl && defaultElement != null)
			{
				// The default element is picked only under joystick control, when nothing is
				// selected or the selected object is inactive in the hierarchy.
				if(EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
				{
					SelectIfValid(defaultElement);
				}
			}
		}
	}
}
