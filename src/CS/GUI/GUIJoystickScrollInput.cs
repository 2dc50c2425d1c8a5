/*
 * Each frame, drives vertical scrolling of one scrollbar through FakeCanvasPointer with the stick,
 * the d-pad or both. It does this only while the configured object is selected, or always when no
 * object is configured.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIJoystickScrollInput : MonoBehaviour
	{
		[SerializeField]
		private GameObject requiredSelectedObject;

		[SerializeField]
		private Scrollbar controlledScrollbar;

		[SerializeField]
		private bool controlledWithStick = true;

		[SerializeField]
		private bool controlledWithDpad;

		private void Update()
		{
			if (requiredSelectedObject == null || EventSystem.current.currentSelectedGameObject == requiredSelectedObject)
			{
				FakeCanvasPointer.ControlVerticalScroll(controlledScrollbar, 1f, controlledWithStick, controlledWithDpad);
			}
		}
	}
}
