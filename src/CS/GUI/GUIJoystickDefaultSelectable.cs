/*
 * Every frame, asks the shared selection helper to select the configured default element for
 * joystick use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIJoystickDefaultSelectable : MonoBehaviour
	{
		[SerializeField]
		private Selectable defaultElement;

		private void Update()
		{
			GUISelectionUtils.TrySelectDefaultElementForJoystick(defaultElement.gameObject);
		}
	}
}
