/*
 * Pressing the 0 key toggles the main menu canvas, but only outside a game and while the load GUI
 * object is inactive. If the menu object is inactive, it is activated and its canvas enabled.
 * Otherwise only the canvas's enabled flag flips, and the object stays active.
 */
namespace CS.GUI {
	using UnityEngine;

	public class GUIToggleOnOff : MonoBehaviour 
	{
		[SerializeField]
		private GameObject _loadGUI;
		private Canvas _mainGUI;

		void Start () {
			_mainGUI = GUIMenu.Me.MainMenuUI.GetComponent<Canvas>();
		}
		
		void Update () {		
			if (Input.GetKeyDown(KeyCode.Alpha0) && _mainGUI != null && !GameManager.DuringGame &&!_loadGUI.activeSelf)
			{
                if (!_mainGUI.gameObject.activeSelf)
                {
					_mainGUI.gameObject.SetActive(!_mainGUI.gameObject.activeSelf);
					_mainGUI.enabled = _mainGUI.gameObject.activeSelf;
				}
                else
                {
					_mainGUI.enabled = !_mainGUI.enabled;
				}
			}
		}
	}
}
